/* Stand-in for the host's lrw_custom_body.h, the API header of custom request bodies; left blank. */
