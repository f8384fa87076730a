/* Stand-in for the Toledo scale driver P05.DLL: the load on the pan of port N is read from $SCALE_STUB_DIR/COM<N> (kg). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int open_port;

static void port_file(char *path, size_t size, int port)
{
    const char *dir = getenv("SCALE_STUB_DIR");
    snprintf(path, size, "%s/COM%d", dir && dir[0] ? dir : "/tmp/scale-stub", port);
}

/* velocidade 0-2 (2400/4800/9600), dataBits 0-1 (7/8), paridade 0-3 (none/odd/even/space); 1 = opened. */
int AbrePorta(int porta, int velocidade, int dataBits, int paridade)
{
    char path[512];
    FILE *file;
    if (porta < 1 || velocidade < 0 || velocidade > 2 || dataBits < 0 || dataBits > 1 || paridade < 0 || paridade > 3) return 0;
    port_file(path, sizeof path, porta);
    if (!(file = fopen(path, "r"))) return 0;
    fclose(file);
    open_port = porta;
    return 1;
}

int FechaPorta(void)
{
    int was_open = open_port != 0;
    open_port = 0;
    return was_open;
}

/* Writes the weight in grams as six ASCII digits into peso; 0 when the port is closed or the load is out of range. */
int PegaPeso(int tipoEscrita, unsigned char *peso, const char *diretorio)
{
    char path[512], text[64] = "", *end, digits[8];
    long grams, unit = 1000;
    FILE *file;
    if (!open_port) return 0;
    port_file(path, sizeof path, open_port);
    if (!(file = fopen(path, "r"))) return 0;
    if (!fgets(text, sizeof text, file)) text[0] = 0;
    fclose(file);
    grams = strtol(text, &end, 10) * unit;
    if (*end == '.' || *end == ',')
        for (end++; *end >= '0' && *end <= '9'; end++) if ((unit /= 10)) grams += (*end - '0') * unit;
    if (grams < 0 || grams > 999999) return 0;
    snprintf(digits, sizeof digits, "%06ld", grams);
    memcpy(peso, digits, 6);
    return 1;
}
