vuser_init()
{
	lr_think_time(1);
	return 0;
}
