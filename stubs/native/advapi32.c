/* Stand-in for the Windows registry functions of Advapi32.dll, which Mono on Linux lacks.
   Every key is reported missing (ERROR_FILE_NOT_FOUND). */
#define ERROR_FILE_NOT_FOUND 2

int RegOpenKeyEx(void *key, const void *subKey, unsigned options, int sam, int *result)
{
    *result = 0;
    return ERROR_FILE_NOT_FOUND;
}

int RegQueryValueEx(int key, const void *name, int reserved, unsigned *type, void *data, unsigned *size)
{
    return ERROR_FILE_NOT_FOUND;
}

int RegCloseKey(int key)
{
    return 0;
}
