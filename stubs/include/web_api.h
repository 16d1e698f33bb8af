/* Stand-in for the host's web_api.h, the API header of the web protocol; left blank. */
