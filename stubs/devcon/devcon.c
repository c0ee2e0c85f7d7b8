/* Stand-in for the device console devcon64.exe and the GPS device it drives.
   The device's state, running or disabled, is kept in devcon.state beside this program
   (running when there is none yet); each command line is appended to devcon.log beside it.
   Usage: devcon64.exe enable|disable|status|reboot DEVICEID */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char dir[4096], path[4200], state[16] = "running";
    ssize_t n = readlink("/proc/self/exe", dir, sizeof dir - 1);
    const char *command = argc > 1 ? argv[1] : "";
    FILE *f;
    int i;

    dir[n > 0 ? n : 0] = 0;
    *(strrchr(dir, '/') ? strrchr(dir, '/') : dir) = 0;
    snprintf(path, sizeof path, "%s/devcon.state", dir);
    if ((f = fopen(path, "r"))) {
        fscanf(f, "%15s", state);
        fclose(f);
    }
    if (!strcmp(command, "enable") || !strcmp(command, "reboot"))
        strcpy(state, "running");
    else if (!strcmp(command, "disable"))
        strcpy(state, "disabled");
    if ((f = fopen(path, "w"))) {
        fprintf(f, "%s\n", state);
        fclose(f);
    }
    snprintf(path, sizeof path, "%s/devcon.log", dir);
    if ((f = fopen(path, "a"))) {
        for (i = 1; i < argc; i++)
            fprintf(f, i > 1 ? " %s" : "%s", argv[i]);
        fprintf(f, "\n");
        fclose(f);
    }
    printf("%s: %s\n", argc > 2 ? argv[2] : "", state);
    return 0;
}
