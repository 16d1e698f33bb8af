#ifndef GLOBALS_H
#define GLOBALS_H

#include "lrun.h"
#include "web_api.h"

#define HOST "localhost:8080"

typedef int counter_t;
typedef struct user {
	char *name;
	int age;
} user_t;

#endif
