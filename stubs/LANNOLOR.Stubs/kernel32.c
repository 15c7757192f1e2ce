/* Stand-in for the Windows thread calls of kernel32.dll that LannolorEngineSimpleLauncher makes.
   The build compiles it to libkernel32.dll.so, the name .NET loads for "kernel32.dll" on Linux. */
#include <signal.h>
#include <stdint.h>
#include <sys/types.h>

/* The thread id serves as the handle. */
intptr_t OpenThread(int desiredAccess, int inheritHandle, unsigned int threadId)
{
    return (intptr_t)threadId;
}

unsigned int SuspendThread(intptr_t thread)
{
    return kill((pid_t)thread, SIGSTOP) == 0 ? 0 : (unsigned int)-1;
}

int ResumeThread(intptr_t thread)
{
    return kill((pid_t)thread, SIGCONT) == 0 ? 0 : -1;
}

/* The handle is the thread id, so there is nothing to release. */
int CloseHandle(intptr_t handle)
{
    return 1;
}
