/* Stand-in for the Windows kernel32 call GetDiskFreeSpaceEx (mylesson.cs), answered with statvfs.
   A drive path such as "C:\\" means the root "/". Returns nonzero on success, as Windows' BOOL. */
#include <stdint.h>
#include <sys/statvfs.h>

int GetDiskFreeSpaceEx(const char *dir, uint64_t *freeToCaller, uint64_t *total, uint64_t *totalFree) {
	struct statvfs s;
	if (dir == 0 || (dir[0] && dir[1] == ':'))
		dir = "/";
	if (statvfs(dir, &s) != 0)
		return 0;
	*freeToCaller = (uint64_t)s.f_bavail * s.f_frsize;
	*total = (uint64_t)s.f_blocks * s.f_frsize;
	*totalFree = (uint64_t)s.f_bfree * s.f_frsize;
	return 1;
}
