/* Stand-in for Windows' Kernel32 CloseHandle, which the storage classes call from their
 * finalizers. The handles they hold are never opened, so there is nothing to close. */
int CloseHandle(void *handle)
{
    return handle != 0;
}
