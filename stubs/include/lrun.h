/* Stand-in for the host's lrun.h, the API header of the script runtime; left blank. */
