/*
 * Stand-in for the two kernel32.dll calls that the editor makes: GetVolumeInformation
 * (DatabaseManager) and GetSystemDirectory (PathHelper). Mono maps kernel32.dll onto itself, so
 * this library is LD_PRELOADed and its symbols are found there. The imports name no CharSet, so
 * strings are 8-bit.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/statvfs.h>

/*
 * The serial is the file-system id of the volume that holds rootPathName. A drive root such as
 * "C:\" names no path here, and stands for the root file system.
 */
long GetVolumeInformation(const char *rootPathName, char *volumeNameBuffer, uint32_t volumeNameSize,
	uint32_t *volumeSerialNumber, uint32_t *maximumComponentLength, uint32_t *fileSystemFlags,
	char *fileSystemNameBuffer, uint32_t fileSystemNameSize)
{
	struct statvfs volume;
	if (statvfs(rootPathName, &volume) != 0 && statvfs("/", &volume) != 0)
		return 0;
	*volumeSerialNumber = (uint32_t)volume.f_fsid;
	*maximumComponentLength = (uint32_t)volume.f_namemax;
	*fileSystemFlags = 0;
	if (volumeNameSize > 0)
		volumeNameBuffer[0] = 0;
	if (fileSystemNameSize > 0)
		fileSystemNameBuffer[0] = 0;
	return 1;
}

/*
 * The system folder is the system32 folder under SystemRoot. Returns the length copied, the size
 * needed when uSize is too small, or 0 when SystemRoot is unset.
 */
uint32_t GetSystemDirectory(char *lpBuffer, uint32_t uSize)
{
	const char *systemRoot = getenv("SystemRoot");
	if (!systemRoot)
		return 0;
	int length = snprintf(lpBuffer, uSize, "%s\\system32", systemRoot);
	return (uint32_t)length < uSize ? (uint32_t)length : (uint32_t)length + 1;
}
