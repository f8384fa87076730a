/* Stand-in for the SAT-CF-e device library (SAT.dll): EnviarDadosVenda, CancelarUltimaVenda, ConsultarStatusOperacional. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define SERIAL "900000001"

static char response[1 << 20];
static char last_key[45];
static char last_total[32];
static char last_document[32];
static long last_number;

static const char b64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

static void base64(const char *in, char *out)
{
    size_t len = strlen(in), i, o = 0;
    for (i = 0; i < len; i += 3) {
        unsigned v = (unsigned char)in[i] << 16;
        if (i + 1 < len) v |= (unsigned char)in[i + 1] << 8;
        if (i + 2 < len) v |= (unsigned char)in[i + 2];
        out[o++] = b64[(v >> 18) & 63];
        out[o++] = b64[(v >> 12) & 63];
        out[o++] = i + 1 < len ? b64[(v >> 6) & 63] : '=';
        out[o++] = i + 2 < len ? b64[v & 63] : '=';
    }
    out[o] = 0;
}

/* text of the first <tag> inside the first <parent> (parent may be NULL) */
static void xml_value(const char *xml, const char *parent, const char *tag, char *out, size_t size)
{
    char open[64];
    const char *start = xml, *end;
    out[0] = 0;
    if (parent) {
        snprintf(open, sizeof open, "<%s>", parent);
        start = strstr(xml, open);
        if (!start) return;
    }
    snprintf(open, sizeof open, "<%s>", tag);
    start = strstr(start, open);
    if (!start) return;
    start += strlen(open);
    end = strchr(start, '<');
    if (!end || (size_t)(end - start) >= size) return;
    memcpy(out, start, end - start);
    out[end - start] = 0;
}

/* a decimal <tag> (in the first <parent>, which may be NULL) in dot notation as a whole count of 10^-places,
   worked out from its digits: no binary fraction, whatever the process's locale */
static long long scaled(const char *xml, const char *parent, const char *tag, int places)
{
    char text[32], *p;
    long long value = 0;
    int decimals = -1;
    xml_value(xml, parent, tag, text, sizeof text);
    for (p = text; *p; p++) {
        if (*p == '.') decimals = 0;
        else if (*p >= '0' && *p <= '9' && decimals < places) { value = value * 10 + (*p - '0'); if (decimals >= 0) decimals++; }
    }
    for (decimals = decimals < 0 ? 0 : decimals; decimals < places; decimals++) value *= 10;
    return *text == '-' ? -value : value;
}

/* vCFe as the device works it out: each det's qCom x vUnCom, exact and rounded half up to cents
   (indRegra "A"), less vDesc plus vOutro, then the subtotal's discount (vDescSubtot) and surcharge (vAcresSubtot) */
static void sale_total(const char *sale, char *out, size_t size)
{
    const char *det = sale, *end;
    long long total = 0;
    while ((det = strstr(det, "<det ")) && (end = strstr(det, "</det>"))) {
        char *item = malloc(end - det + 1);
        memcpy(item, det, end - det);
        item[end - det] = 0;
        total += (scaled(item, NULL, "qCom", 4) * scaled(item, NULL, "vUnCom", 3) + 50000) / 100000
            - scaled(item, NULL, "vDesc", 2) + scaled(item, NULL, "vOutro", 2);
        free(item);
        det = end;
    }
    total += scaled(sale, "total", "vAcresSubtot", 2) - scaled(sale, "total", "vDescSubtot", 2);
    snprintf(out, size, "%s%lld.%02lld", total < 0 ? "-" : "", llabs(total) / 100, llabs(total) % 100);
}

static char check_digit(const char *key43)
{
    int sum = 0, weight = 2, i;
    for (i = 42; i >= 0; i--) {
        sum += (key43[i] - '0') * weight;
        weight = weight == 9 ? 2 : weight + 1;
    }
    sum = 11 - sum % 11;
    return (char)('0' + (sum >= 10 ? 0 : sum));
}

static const char *state_file(void)
{
    const char *path = getenv("SAT_STUB_STATE");
    return path && *path ? path : "sat-stub-state.txt";
}

static void load_state(void)
{
    FILE *f = fopen(state_file(), "r");
    if (!f) { last_number = 0; last_key[0] = 0; return; }
    if (fscanf(f, "%ld %44s %31s %31s", &last_number, last_key, last_total, last_document) < 1)
        last_number = 0;
    fclose(f);
}

static void save_state(void)
{
    FILE *f = fopen(state_file(), "w");
    if (!f) return;
    fprintf(f, "%ld %s %s %s\n", last_number, last_key[0] ? last_key : "-", last_total[0] ? last_total : "0.00", last_document[0] ? last_document : "-");
    fclose(f);
}

static void timestamp(char *out)
{
    time_t now = time(NULL);
    strftime(out, 15, "%Y%m%d%H%M%S", localtime(&now));
}

/* CF-e: the sale XML with the access key (Id) and the coupon number written in */
static char *build_cfe(const char *sale, const char *key, long number, const char *stamp)
{
    const char *infcfe = strstr(sale, "<infCFe");
    const char *ide_end = strstr(sale, "</ide>");
    size_t size = strlen(sale) + 256;
    char *cfe = malloc(size);
    if (!infcfe || !ide_end || ide_end < infcfe) {
        snprintf(cfe, size, "<CFe><infCFe Id=\"CFe%s\"><ide><nserieSAT>%s</nserieSAT><nCFe>%06ld</nCFe><dEmi>%.8s</dEmi><hEmi>%s</hEmi></ide></infCFe></CFe>", key, SERIAL, number, stamp, stamp + 8);
        return cfe;
    }
    infcfe += strlen("<infCFe");
    snprintf(cfe, size, "%.*s Id=\"CFe%s\"%.*s<nserieSAT>%s</nserieSAT><nCFe>%06ld</nCFe><dEmi>%.8s</dEmi><hEmi>%s</hEmi>%s",
             (int)(infcfe - sale), sale, key, (int)(ide_end - infcfe), infcfe, SERIAL, number, stamp, stamp + 8, ide_end);
    return cfe;
}

static const char *coupon_response(int session, const char *code, const char *message, const char *cfe, const char *stamp, const char *key, const char *total, const char *document)
{
    char *encoded = malloc(strlen(cfe) * 4 / 3 + 8);
    char signature[64];
    base64(key, encoded);
    snprintf(signature, sizeof signature, "%.40s", encoded);
    base64(cfe, encoded);
    snprintf(response, sizeof response, "%d|%s|0000|%s|||%s|%s|CFe%s|%s|%s|%s", session, code, message, encoded, stamp, key, total, document, signature);
    free(encoded);
    return response;
}

static const char *error_response(int session, const char *code, const char *message)
{
    snprintf(response, sizeof response, "%d|%s|0000|%s|||", session, code, message);
    return response;
}

const char *EnviarDadosVenda(int numeroSessao, const char *codigoDeAtivacao, const char *dadosVenda)
{
    char cnpj[32], total[32], document[32], stamp[16], key[45];
    char *cfe;
    const char *result;

    if (!codigoDeAtivacao || !*codigoDeAtivacao)
        return error_response(numeroSessao, "06001", "Código de ativação inválido.");
    if (!dadosVenda || !strstr(dadosVenda, "<CFe"))
        return error_response(numeroSessao, "06010", "Erro de validação do conteúdo.");

    load_state();
    xml_value(dadosVenda, "emit", "CNPJ", cnpj, sizeof cnpj);
    if (strlen(cnpj) != 14) strcpy(cnpj, "00000000000000");
    sale_total(dadosVenda, total, sizeof total);
    xml_value(dadosVenda, "dest", "CPF", document, sizeof document);
    if (!*document) xml_value(dadosVenda, "dest", "CNPJ", document, sizeof document);

    timestamp(stamp);
    last_number++;
    /* cUF(35) AAMM CNPJ mod(59) nserieSAT nCF cNF cDV */
    snprintf(key, sizeof key, "35%.4s%s59%s%06ld%06d", stamp + 2, cnpj, SERIAL, last_number % 1000000, (int)(rand() % 1000000));
    key[43] = check_digit(key);
    key[44] = 0;

    cfe = build_cfe(dadosVenda, key, last_number, stamp);
    result = coupon_response(numeroSessao, "06000", "Emitido com sucesso + conteúdo notas.", cfe, stamp, key, total, document);
    free(cfe);

    strcpy(last_key, key);
    strcpy(last_total, total);
    strcpy(last_document, *document ? document : "-");
    save_state();
    return result;
}

const char *CancelarUltimaVenda(int numeroSessao, const char *codigoDeAtivacao, const char *chave, const char *dadosCancelamento)
{
    char stamp[16], cfe[512];

    if (!codigoDeAtivacao || !*codigoDeAtivacao)
        return error_response(numeroSessao, "07001", "Código de ativação inválido.");

    load_state();
    if (!chave || strncmp(chave, "CFe", 3) != 0 || strcmp(chave + 3, last_key) != 0)
        return error_response(numeroSessao, "07007", "A chave de acesso não corresponde ao último CF-e emitido.");
    if (!dadosCancelamento || !strstr(dadosCancelamento, "<CFeCanc"))
        return error_response(numeroSessao, "07010", "Erro de validação do conteúdo.");

    timestamp(stamp);
    snprintf(cfe, sizeof cfe, "<CFeCanc><infCFe Id=\"CFe%s\" chCanc=\"CFe%s\"><ide><dEmi>%.8s</dEmi><hEmi>%s</hEmi></ide></infCFe></CFeCanc>", last_key, last_key, stamp, stamp + 8);
    coupon_response(numeroSessao, "07000", "Cupom cancelado com sucesso + conteúdo CF-e-SAT cancelado.", cfe, stamp, last_key, last_total, strcmp(last_document, "-") ? last_document : "");

    last_key[0] = 0;
    save_state();
    return response;
}

const char *ConsultarStatusOperacional(int numeroSessao, const char *codigoDeAtivacao)
{
    char stamp[16];

    if (!codigoDeAtivacao || !*codigoDeAtivacao)
        return error_response(numeroSessao, "10001", "Código de ativação inválido.");

    load_state();
    timestamp(stamp);
    snprintf(response, sizeof response,
             "%d|10000|Resposta com Sucesso.|||%s|DHCP|127.0.0.1|00:00:00:00:00:00|255.0.0.0|127.0.0.1|127.0.0.1|127.0.0.1|CONECTADO|ALTO|0 MB|0 MB|%s|01.00.00|0.08|%s||%s|%s|%s|||ATIVADO",
             numeroSessao, SERIAL, stamp, last_key[0] ? last_key : "", last_key[0] ? last_key : "", stamp, stamp);
    return response;
}
