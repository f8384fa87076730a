/* Stand-in for the Software Express CliSiTef32I.dll card terminal library (typed card, approves valid cards). */
#include <ctype.h>
#include <netdb.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum { NONE, MENU, PAN, EXPIRY, CVV, BAD_DATA, CANCEL_MENU, CANCEL_VALUE, CANCEL_DATE, CANCEL_DOC, CANCEL_CONFIRM,
       ADMIN_MENU, ADMIN_OK, RESULTS };
enum { PENDING, CONFIRMED, UNDONE, CANCELLED };

typedef struct {
    char nsu[7], host_nsu[13], auth[7], coupon[21], date[9], datetime[15], brand[12], masked[20], modality[5];
    char receipt_customer[600], receipt_merchant[600];
    long value; int state, payment, original;
} Transaction;

static Transaction transactions[256];
static int transaction_count, configured, function = -1, step, awaiting, back_step, last_issued = -1, chosen, result_index;
static char store[9], terminal[9], coupon[21], date[9], pan[20], expiry[5], cvv[5], message[128];
static char results[16][600];
static int result_types[16], result_count;
static long value;

static int all_digits(const char *s, size_t min, size_t max)
{
    size_t n = strlen(s);
    if (n < min || n > max) return 0;
    for (size_t i = 0; i < n; i++) if (!isdigit((unsigned char)s[i])) return 0;
    return 1;
}

static int alnum_code(const char *s)
{
    size_t n = s ? strlen(s) : 0;
    if (n < 1 || n > 8) return 0;
    for (size_t i = 0; i < n; i++) if (!isalnum((unsigned char)s[i])) return 0;
    return 1;
}

static int luhn(const char *s)
{
    int sum = 0, n = (int)strlen(s);
    for (int i = 0; i < n; i++) {
        int d = s[n - 1 - i] - '0';
        if (i % 2) { d *= 2; if (d > 9) d -= 9; }
        sum += d;
    }
    return sum % 10 == 0;
}

static const char *brand_of(const char *card)
{
    if (card[0] == '4') return "VISA";
    if (card[0] == '5' && card[1] >= '1' && card[1] <= '5') return "MASTERCARD";
    if (card[0] == '3' && (card[1] == '4' || card[1] == '7')) return "AMEX";
    return "ELO";
}

static void add_result(int type, const char *text)
{
    result_types[result_count] = type;
    snprintf(results[result_count++], sizeof results[0], "%s", text);
}

static void receipt(char *out, size_t size, const Transaction *t, const char *title, const char *copy)
{
    snprintf(out, size, "%s\n%s\nLOJA %s TERMINAL %s\n%s %s\nCARTAO %s\nVALOR R$ %ld,%02ld\nDATA %.2s/%.2s/%.4s %.2s:%.2s\nNSU SITEF %s NSU HOST %s\nAUT %s\n",
             title, copy, store, terminal, t->brand, t->modality[1] == '2' ? "CREDITO A VISTA" : "DEBITO A VISTA", t->masked,
             t->value / 100, t->value % 100, t->datetime + 6, t->datetime + 4, t->datetime, t->datetime + 8, t->datetime + 10,
             t->nsu, t->host_nsu, t->auth);
}

/* Authorizes the collected data: a new pending transaction whose result fields are then handed out one per call. */
static Transaction *issue(const char *brand, const char *masked, const char *modality, long amount, int original)
{
    Transaction *t = &transactions[transaction_count];
    time_t now = time(NULL);
    int payment = 1;
    for (int i = 0; i < transaction_count; i++)
        if (!strcmp(transactions[i].coupon, coupon) && !strcmp(transactions[i].date, date)) payment++;
    memset(t, 0, sizeof *t);
    strftime(t->datetime, sizeof t->datetime, "%Y%m%d%H%M%S", localtime(&now));
    snprintf(t->nsu, sizeof t->nsu, "%06d", transaction_count + 1);
    snprintf(t->host_nsu, sizeof t->host_nsu, "%06ld%06d", (long)(now % 1000000), transaction_count + 1);
    snprintf(t->auth, sizeof t->auth, "%06lu", (unsigned long)((amount * 7919 + now + transaction_count) % 1000000));
    snprintf(t->coupon, sizeof t->coupon, "%s", coupon);
    snprintf(t->date, sizeof t->date, "%s", date);
    snprintf(t->brand, sizeof t->brand, "%s", brand);
    snprintf(t->masked, sizeof t->masked, "%s", masked);
    snprintf(t->modality, sizeof t->modality, "%s", modality);
    t->value = amount; t->state = PENDING; t->payment = payment; t->original = original;
    const char *title = original < 0 ? "COMPROVANTE DE VENDA" : "COMPROVANTE DE CANCELAMENTO";
    receipt(t->receipt_customer, sizeof t->receipt_customer, t, title, "VIA CLIENTE");
    receipt(t->receipt_merchant, sizeof t->receipt_merchant, t, title, "VIA ESTABELECIMENTO");
    transaction_count++;
    last_issued = transaction_count - 1;

    result_count = result_index = 0;
    add_result(100, modality);
    add_result(105, t->datetime);
    add_result(121, t->receipt_customer);
    add_result(122, t->receipt_merchant);
    add_result(131, strcmp(brand, "AMEX") ? "00005" : "00006");
    add_result(133, t->nsu);
    add_result(134, t->host_nsu);
    add_result(135, t->auth);
    add_result(156, brand);
    add_result(157, store);
    add_result(158, terminal);
    return t;
}

static long parse_cents(const char *s)
{
    return all_digits(s, 1, 12) ? atol(s) : -1;
}

int ConfiguraIntSiTefInterativoEx(const char *address, const char *store_code, const char *terminal_code, short result_mode, const char *parameters)
{
    char host[256];
    struct addrinfo *info = NULL;
    snprintf(host, sizeof host, "%s", address ? address : "");
    host[strcspn(host, ":;")] = 0;
    if (!host[0] || getaddrinfo(host, NULL, NULL, &info) != 0) return 1;
    freeaddrinfo(info);
    if (!alnum_code(store_code)) return 2;
    if (!alnum_code(terminal_code)) return 3;
    snprintf(store, sizeof store, "%s", store_code);
    snprintf(terminal, sizeof terminal, "%s", terminal_code);
    configured = 1;
    return 0;
}

int EscreveMensagemPermanentePinPad(const char *text)
{
    if (!configured) return -1;
    snprintf(message, sizeof message, "%s", text);
    return 0;
}

int IniciaFuncaoSiTefInterativo(int code, const char *amount, const char *coupon_number, const char *fiscal_date, const char *fiscal_time, const char *op, const char *restrictions)
{
    if (!configured) return -1;
    if (code != 0 && code != 110 && code != 200) return -3;
    if (transaction_count == 256) return -4;
    if (code != 110) {
        if (!coupon_number[0] || !all_digits(fiscal_date, 8, 8)) return -10;
        value = parse_cents(amount);
        if (value <= 0) return -41;
    }
    snprintf(coupon, sizeof coupon, "%s", coupon_number);
    snprintf(date, sizeof date, "%s", fiscal_date);
    function = code;
    step = back_step = code == 0 ? MENU : code == 110 ? ADMIN_MENU : CANCEL_MENU;
    awaiting = NONE;
    return 10000;
}

static int ask(int *command, int *type, short *min, short *max, char *buffer, int size, int cmd, int field, int lo, int hi, const char *text)
{
    *command = cmd; *type = field; *min = (short)lo; *max = (short)hi;
    snprintf(buffer, size, "%s", text);
    awaiting = step;
    return 10000;
}

static int finish(int code)
{
    function = -1; awaiting = NONE;
    return code;
}

/* Takes the answer in the buffer for the field asked last, then asks the next one or hands out results. */
int ContinuaFuncaoSiTefInterativo(int *command, int *type, short *min, short *max, char *buffer, int size, int go_on)
{
    static long cancel_value;
    static char cancel_date[9], cancel_doc[13];
    static int found;
    char answer[64];
    if (function < 0) return -9;
    if (go_on == -1) return finish(-2);
    snprintf(answer, sizeof answer, "%s", buffer);
    if (go_on == 1) { step = back_step; awaiting = NONE; }

    switch (awaiting) {
    case MENU: if (!strcmp(answer, "1") || !strcmp(answer, "2")) { chosen = answer[0] - '0'; step = PAN; } break;
    case PAN: step = all_digits(answer, 13, 19) && luhn(answer) ? (snprintf(pan, sizeof pan, "%s", answer), EXPIRY) : BAD_DATA; back_step = PAN; break;
    case EXPIRY: {
        int month = all_digits(answer, 4, 4) ? (answer[0] - '0') * 10 + answer[1] - '0' : 0;
        step = month >= 1 && month <= 12 ? (snprintf(expiry, sizeof expiry, "%s", answer), CVV) : BAD_DATA;
        back_step = EXPIRY;
        break;
    }
    case CVV: step = all_digits(answer, 3, 4) ? (snprintf(cvv, sizeof cvv, "%s", answer), RESULTS) : BAD_DATA; back_step = CVV; break;
    case BAD_DATA: step = back_step; break;
    case CANCEL_MENU: if (!strcmp(answer, "1") || !strcmp(answer, "2")) { chosen = answer[0] - '0'; step = CANCEL_VALUE; back_step = CANCEL_MENU; } break;
    case CANCEL_VALUE: if ((cancel_value = parse_cents(answer)) > 0) step = CANCEL_DATE; break;
    case CANCEL_DATE: if (all_digits(answer, 8, 8)) { snprintf(cancel_date, sizeof cancel_date, "%.4s%.2s%.2s", answer + 4, answer + 2, answer); step = CANCEL_DOC; } break;
    case CANCEL_DOC: {
        snprintf(cancel_doc, sizeof cancel_doc, "%s", answer);
        found = -1;
        for (int i = 0; i < transaction_count; i++) {
            Transaction *t = &transactions[i];
            if (t->original < 0 && t->state == CONFIRMED && !strcmp(t->host_nsu, cancel_doc) && !strncmp(t->datetime, cancel_date, 8)
                && t->value == cancel_value && t->modality[1] - '0' == (chosen == 1 ? 2 : 1)) found = i;
        }
        if (found < 0) return finish(-40);
        step = CANCEL_CONFIRM;
        break;
    }
    case CANCEL_CONFIRM: if (!strcmp(answer, "0")) {
            Transaction *o = &transactions[found];
            issue(o->brand, o->masked, o->modality, o->value, found);
            step = RESULTS;
        }
        break;
    case ADMIN_MENU:
        if (!strcmp(answer, "1")) step = ADMIN_OK;
        else if (!strcmp(answer, "2")) {
            result_count = result_index = 0;
            add_result(110, "2");
            if (last_issued >= 0) {
                add_result(121, transactions[last_issued].receipt_customer);
                add_result(122, transactions[last_issued].receipt_merchant);
            }
            step = RESULTS;
        }
        break;
    case ADMIN_OK: result_count = result_index = 0; add_result(110, "1"); step = RESULTS; break;
    }

    switch (step) {
    case MENU: back_step = MENU; return ask(command, type, min, max, buffer, size, 21, -1, 1, 1, "1:Cartao de Credito;2:Cartao de Debito;");
    case PAN: back_step = MENU; return ask(command, type, min, max, buffer, size, 30, 512, 13, 19, "Digite o numero do cartao");
    case EXPIRY: return ask(command, type, min, max, buffer, size, 30, 513, 4, 4, "Data de vencimento do cartao (MMAA)");
    case CVV: return ask(command, type, min, max, buffer, size, 30, 514, 3, 4, "Codigo de seguranca do cartao");
    case BAD_DATA: return ask(command, type, min, max, buffer, size, 22, 0, 0, 0, "Dado invalido, digite novamente");
    case CANCEL_MENU: return ask(command, type, min, max, buffer, size, 21, -1, 1, 1, "1:Cancelamento de Cartao de Credito;2:Cancelamento de Cartao de Debito;");
    case CANCEL_VALUE: return ask(command, type, min, max, buffer, size, 30, 146, 1, 12, "Valor da transacao");
    case CANCEL_DATE: return ask(command, type, min, max, buffer, size, 30, 515, 8, 8, "Data da transacao (DDMMAAAA)");
    case CANCEL_DOC: return ask(command, type, min, max, buffer, size, 30, 516, 1, 12, "Numero do documento");
    case CANCEL_CONFIRM: {
        char text[96];
        snprintf(text, sizeof text, "Confirma o cancelamento de R$ %ld,%02ld?", cancel_value / 100, cancel_value % 100);
        return ask(command, type, min, max, buffer, size, 20, 0, 1, 1, text);
    }
    case ADMIN_MENU: return ask(command, type, min, max, buffer, size, 21, -1, 1, 1, "1:Teste de comunicacao;2:Reimpressao do ultimo comprovante;");
    case ADMIN_OK: {
        char text[96];
        snprintf(text, sizeof text, "Comunicacao com o SiTef OK (loja %s terminal %s)", store, terminal);
        return ask(command, type, min, max, buffer, size, 22, 0, 0, 0, text);
    }
    case RESULTS:
        if (awaiting == CVV) {
            char masked[20], modality[5];
            int year = (expiry[2] - '0') * 10 + expiry[3] - '0', month = (expiry[0] - '0') * 10 + expiry[1] - '0';
            time_t now = time(NULL);
            struct tm *local = localtime(&now);
            if (2000 + year < local->tm_year + 1900 || (2000 + year == local->tm_year + 1900 && month < local->tm_mon + 1))
                return finish(54); /* authorizer denial: expired card */
            snprintf(masked, sizeof masked, "%.*s%s", (int)strlen(pan) - 4, "****************", pan + strlen(pan) - 4);
            snprintf(modality, sizeof modality, "%s", chosen == 1 ? "0200" : "0100");
            issue(brand_of(pan), masked, modality, value, -1);
        }
        awaiting = NONE;
        if (result_index < result_count) {
            *command = 0; *type = result_types[result_index]; *min = *max = 0;
            snprintf(buffer, size, "%s", results[result_index++]);
            return 10000;
        }
        return finish(0);
    }
    return finish(-100);
}

/* Confirms (1) or undoes (0) the pending transactions of a fiscal coupon, or only its payment number {NumeroPagamentoCupom=n}. */
int FinalizaFuncaoSiTefInterativo(int confirm, const char *coupon_number, const char *fiscal_date, const char *fiscal_time, const char *parameters)
{
    const char *p = parameters ? strstr(parameters, "NumeroPagamentoCupom=") : NULL;
    int payment = p ? atoi(p + strlen("NumeroPagamentoCupom=")) : 0;
    for (int i = 0; i < transaction_count; i++) {
        Transaction *t = &transactions[i];
        if (t->state != PENDING || strcmp(t->coupon, coupon_number) || strcmp(t->date, fiscal_date) || (payment && t->payment != payment)) continue;
        t->state = confirm ? CONFIRMED : UNDONE;
        if (confirm && t->original >= 0) transactions[t->original].state = CANCELLED;
    }
    return 0;
}

int ObtemQuantidadeTransacoesPendentes(const char *fiscal_date, const char *coupon_number)
{
    int count = 0;
    if (!configured) return -1;
    for (int i = 0; i < transaction_count; i++)
        if (transactions[i].state == PENDING && !strcmp(transactions[i].coupon, coupon_number) && !strcmp(transactions[i].date, fiscal_date)) count++;
    return count;
}
