vuser_end()
{
	/* the semicolon after this call is missing: the error pad shows it */
	lr_output_message("done")
	return 0;
}
