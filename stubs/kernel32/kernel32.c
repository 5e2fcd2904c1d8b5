/*
 * Stand-in for the Windows kernel32 call GetShortPathName, built with gcc as libkernel32.so.
 * It answers as a volume without short names: the short form of a path is the path itself.
 */
#include <string.h>

int GetShortPathName(const char *longPath, char *shortPath, int bufferLength)
{
    int length = (int)strlen(longPath);
    if (shortPath == 0 || bufferLength <= length)
        return length + 1;
    memcpy(shortPath, longPath, length + 1);
    return length;
}
