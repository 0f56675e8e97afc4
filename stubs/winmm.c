/* winmm.dll 的本机替身：Linux 的定时器无需调整分辨率，两个函数什么也不做 */
void timeBeginPeriod(int t) { (void)t; }
void timeEndPeriod(int t) { (void)t; }
