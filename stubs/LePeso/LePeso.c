/* Stand-in for the Urano scale driver LePeso.dll: the load on port NAME is read from $SCALE_STUB_DIR/NAME ("kg [price per kg]"). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char open_port[256], reading[64];
static unsigned int mode, model;

static int port_file(char *path, size_t size, const char *name)
{
    const char *dir = getenv("SCALE_STUB_DIR");
    if (!name || !name[0] || strchr(name, '/')) return 0;
    snprintf(path, size, "%s/%s", dir && dir[0] ? dir : "/tmp/scale-stub", name);
    return 1;
}

unsigned int _AbrePortaSerial(const char *nomePortaSerial)
{
    char path[512];
    FILE *file;
    if (!port_file(path, sizeof path, nomePortaSerial) || !(file = fopen(path, "r"))) return 0;
    fclose(file);
    snprintf(open_port, sizeof open_port, "%s", nomePortaSerial);
    return 1;
}

unsigned int _FechaPortaSerial(void)
{
    int was_open = open_port[0] != 0;
    open_port[0] = 0;
    return was_open;
}

void _AlteraModoOperacao(unsigned int modoOperacao) { mode = modoOperacao; }

void _AlteraModeloBalanca(unsigned int modelo) { model = modelo; }

/* Reads "1.250" or "1,250" as an amount in 1/10^decimals units and moves past it. */
static long fixed(char **text, int decimals)
{
    long value, unit = 1;
    char *end;
    for (int i = 0; i < decimals; i++) unit *= 10;
    value = strtol(*text, &end, 10) * unit;
    if (*end == '.' || *end == ',')
        for (end++; *end >= '0' && *end <= '9'; end++) if ((unit /= 10)) value += (*end - '0') * unit;
    *text = end;
    return value;
}

/* Only the request mode (0) of the POP model (3) is emulated; any failure gives an empty reading. */
char *_LePeso(void)
{
    char path[512], text[64] = "", *cursor = text, weight[16], price[16], total[16];
    FILE *file;
    reading[0] = 0;
    if (!open_port[0] || mode != 0 || model != 3 || !port_file(path, sizeof path, open_port) || !(file = fopen(path, "r"))) return reading;
    if (!fgets(text, sizeof text, file)) text[0] = 0;
    fclose(file);
    long grams = fixed(&cursor, 3), cents = fixed(&cursor, 2), amount = (grams * cents + 500) / 1000;
    if (grams < 0 || grams > 999999 || cents < 0 || cents > 9999999 || amount > 9999999) return reading;
    snprintf(weight, sizeof weight, "%ld,%03ld", grams / 1000, grams % 1000);
    snprintf(price, sizeof price, "%ld,%02ld", cents / 100, cents % 100);
    snprintf(total, sizeof total, "%ld,%02ld", amount / 100, amount % 100);
    snprintf(reading, sizeof reading, "PESO LIQUIDO(kg):%7s PRC:%8s TOT:%8s     ", weight, price, total);
    return reading;
}
