/*
 * Stand-in for the three user32.dll calls that SingleProgramInstance makes to bring the first
 * editor forward: IsIconic, ShowWindowAsync and SetForegroundWindow. There are no windows here,
 * so no window is minimized and none is brought forward. Each call says on stderr what it was
 * asked, and adds the same line to the file that USER32_LOG names, when it is set. Mono sends
 * user32.dll to its own library, which lacks these calls, so RulesEditor.exe.config maps it here.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

static void tell(const char *call)
{
	const char *log = getenv("USER32_LOG");
	FILE *file;
	fprintf(stderr, "user32.dll stand-in: asked %s\n", call);
	if (log && (file = fopen(log, "a")) != NULL) {
		fprintf(file, "%s\n", call);
		fclose(file);
	}
}

int IsIconic(intptr_t hWnd)
{
	char call[64];
	snprintf(call, sizeof call, "IsIconic(%ld)", (long)hWnd);
	tell(call);
	return 0;
}

int ShowWindowAsync(intptr_t hWnd, int nCmdShow)
{
	char call[64];
	snprintf(call, sizeof call, "ShowWindowAsync(%ld, %d)", (long)hWnd, nCmdShow);
	tell(call);
	return 0;
}

int SetForegroundWindow(intptr_t hWnd)
{
	char call[64];
	snprintf(call, sizeof call, "SetForegroundWindow(%ld)", (long)hWnd);
	tell(call);
	return 0;
}
