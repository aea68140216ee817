/*
 * Stand-in for APOINREP, the time-keeping system's native integration program, which is not
 * available here. It integrates nothing: each call appends one line naming its arguments to the
 * log file it is given (logPath), so a run can see that integration was requested.
 * Build: gcc -shared -fPIC -o stubs/apoinrep/libAPOINREP.so stubs/apoinrep/apoinrep.c
 */
#include <stdio.h>
#include <time.h>

void APOINREP(const char *path, const char *log, const char *logPath)
{
    FILE *arquivo;
    time_t agora = time(NULL);
    char data[32];

    if (logPath == NULL || logPath[0] == '\0')
        return;
    arquivo = fopen(logPath, "a");
    if (arquivo == NULL)
        return;
    strftime(data, sizeof data, "%Y-%m-%d %H:%M:%S", localtime(&agora));
    fprintf(arquivo, "%s APOINREP path=%s log=%s\n", data, path ? path : "", log ? log : "");
    fclose(arquivo);
}
