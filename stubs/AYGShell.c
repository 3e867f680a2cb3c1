/* Stand-in for the phone's shell, AYGShell.dll of Windows Mobile: built as libAYGShell.so
   beside StarDefender.exe, where Mono finds it. This desktop has no taskbar to hide, so the
   one function the game calls only reports success. */
int SHFullScreen(void *hwnd, unsigned int state)
{
	return 1;
}
