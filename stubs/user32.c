/* Stand-in for the Windows desktop's user32.dll: the two calls that bgChange imports. What the
   desktop shows is kept as Name=value lines in the file that USER32_DESKTOP names. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SPI_SETDESKWALLPAPER 0x14

static void set(const char *name, const char *value)
{
    const char *path = getenv("USER32_DESKTOP");
    char lines[64][1024];
    size_t length = strlen(name);
    int count = 0, i;
    FILE *file;

    if (!path)
        path = "/tmp/user32-desktop.txt";
    if ((file = fopen(path, "r"))) {
        while (count < 64 && fgets(lines[count], sizeof lines[count], file))
            if (strncmp(lines[count], name, length) || lines[count][length] != '=')
                count++;
        fclose(file);
    }
    if (!(file = fopen(path, "w")))
        return;
    for (i = 0; i < count; i++)
        fputs(lines[i], file);
    fprintf(file, "%s=%s\n", name, value);
    fclose(file);
}

int SystemParametersInfo(int uiAction, int uiParam, const char *pvParam, int fWinIni)
{
    if (uiAction == SPI_SETDESKWALLPAPER)
        set("Wallpaper", pvParam);
    return 1;
}

int SetSysColors(int cElements, const int *lpaElements, const unsigned *lpaRgbValues)
{
    char name[32], value[16];
    int i;

    for (i = 0; i < cElements; i++) {
        sprintf(name, "Color%d", lpaElements[i]);
        sprintf(value, "%06X", lpaRgbValues[i]);
        set(name, value);
    }
    return 1;
}
