/* the script's own types */
typedef unsigned int flags_t;
