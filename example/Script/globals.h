#ifndef GLOBALS_H
#define GLOBALS_H

#define HOST "localhost:8080"

typedef int counter_t;
typedef struct user {
	char *name;
	int age;
} user_t;

#endif
