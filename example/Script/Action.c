#include "globals.h"
#include "types.h"
/* Action: opens the home page,
   logs in and counts the items. */
typedef char *text_t;
int iterations = 0;
text_t server_name;

// TODO: read the user name from a parameter
int count_items(char *list, int max)
{
	int n = 0;
	char buffer[64];
	return n;
}

Action()
{
	int status;
	lr_start_transaction("login");
	web_url("Home",
		"URL=http://localhost:8080/index.html",
		"Resource=0",
		LAST);
	web_submit_data("login",
		"Action=http://localhost:8080/login",
		"Method=POST",
		ITEMDATA,
		"Name=user", "Value=" "jojo", ENDITEM,
		LAST);
	lr_end_transaction("login", LR_AUTO);
	status = count_items(lr_eval_string("{items}"), 10);
	lr_output_message("%d items", status);
	return 0;
}
