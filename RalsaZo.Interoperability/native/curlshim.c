/* RalsaZo.Interoperability.Library.CURL: the native shim that RalsaZo.Interoperability's CURLLibrary
 * loads. libcurl's own exports (curl_easy_*, curl_slist_*, curl_global_*) come from libcurl, which
 * this library links; the safe_* helpers and enable_engine are defined here. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <curl/curl.h>
#include <openssl/engine.h>

#ifdef _WIN32
#define SHIM_EXPORT __declspec(dllexport)
#else
#define SHIM_EXPORT __attribute__((visibility("default")))
#endif

/* CURLEngineLoadStatus */
#define ENGINE_LOADED 0
#define ENGINE_INITIALIZATION_ERROR 1

/* Managed CURLNativeMemoryStream */
struct memorystruct {
    char *memory;
    uint32_t size;
};

/* Managed CURLNativeResponse */
struct curlresponse {
    CURLcode perform_code;
    int64_t http_status_code;
    struct memorystruct *response;
    struct memorystruct *headers;
    struct memorystruct *debug;
};

/* Loads the OpenSSL engine at pkcs11Path (e.g. libengine-pkcs11-openssl's pkcs11.so) under the id
 * engineName, with the token's PKCS#11 module at modulePath, so that CURLOPT_SSLENGINE finds it. */
SHIM_EXPORT int enable_engine(const char *pkcs11Path, const char *modulePath, const char *engineName)
{
    ENGINE *engine;
    if (pkcs11Path == NULL || modulePath == NULL || engineName == NULL)
        return ENGINE_INITIALIZATION_ERROR;
    ENGINE_load_dynamic();
    engine = ENGINE_by_id("dynamic");
    if (engine == NULL)
        return ENGINE_INITIALIZATION_ERROR;
    if (!ENGINE_ctrl_cmd_string(engine, "SO_PATH", pkcs11Path, 0)
        || !ENGINE_ctrl_cmd_string(engine, "ID", engineName, 0)
        || !ENGINE_ctrl_cmd_string(engine, "LIST_ADD", "1", 0)
        || !ENGINE_ctrl_cmd_string(engine, "LOAD", NULL, 0)
        || !ENGINE_ctrl_cmd_string(engine, "MODULE_PATH", modulePath, 0)
        || !ENGINE_init(engine)) {
        ENGINE_free(engine);
        return ENGINE_INITIALIZATION_ERROR;
    }
    ENGINE_free(engine);
    return ENGINE_LOADED;
}

SHIM_EXPORT struct memorystruct *safe_init_memorystruct(void)
{
    struct memorystruct *mem = calloc(1, sizeof(struct memorystruct));
    if (mem == NULL)
        return NULL;
    mem->memory = malloc(1);
    if (mem->memory == NULL) {
        free(mem);
        return NULL;
    }
    mem->memory[0] = 0;
    return mem;
}

SHIM_EXPORT void safe_free_memorystruct(struct memorystruct *mem)
{
    if (mem == NULL)
        return;
    free(mem->memory);
    free(mem);
}

SHIM_EXPORT char *safe_get_memorystruct_ptr(struct memorystruct *mem)
{
    return mem == NULL ? NULL : mem->memory;
}

SHIM_EXPORT uint32_t safe_get_memorystruct_size(struct memorystruct *mem)
{
    return mem == NULL ? 0 : mem->size;
}

static int append_memorystruct(struct memorystruct *mem, const char *data, size_t length)
{
    char *grown = realloc(mem->memory, (size_t)mem->size + length + 1);
    if (grown == NULL)
        return 0;
    mem->memory = grown;
    memcpy(mem->memory + mem->size, data, length);
    mem->size += (uint32_t)length;
    mem->memory[mem->size] = 0;
    return 1;
}

/* CURLOPT_WRITEFUNCTION / CURLOPT_HEADERFUNCTION: a short count makes libcurl fail the transfer. */
static size_t write_memorystruct(char *data, size_t size, size_t nmemb, void *userp)
{
    size_t length = size * nmemb;
    return append_memorystruct((struct memorystruct *)userp, data, length) ? length : 0;
}

/* CURLOPT_DEBUGFUNCTION: keeps curl's text and the headers sent and received, not the data. */
static int debug_memorystruct(CURL *handle, curl_infotype type, char *data, size_t size, void *userp)
{
    (void)handle;
    if (type == CURLINFO_TEXT || type == CURLINFO_HEADER_IN || type == CURLINFO_HEADER_OUT)
        append_memorystruct((struct memorystruct *)userp, data, size);
    return 0;
}

/* Error strings are malloc'd, as the managed string marshaller frees them; NULL means success. */
static char *append_error(CURLcode code)
{
    return code == CURLE_OK ? NULL : strdup(curl_easy_strerror(code));
}

SHIM_EXPORT char *safe_append_memorystruct(CURL *handle, CURLoption functionOption, CURLoption dataFunctionOption, struct memorystruct *mem)
{
    CURLcode code;
    if (handle == NULL || mem == NULL)
        return strdup("Arguments null");
    code = curl_easy_setopt(handle, functionOption, write_memorystruct);
    if (code == CURLE_OK)
        code = curl_easy_setopt(handle, dataFunctionOption, mem);
    return append_error(code);
}

SHIM_EXPORT char *safe_append_memorystruct_debug(CURL *handle, struct memorystruct *mem)
{
    CURLcode code;
    if (handle == NULL || mem == NULL)
        return strdup("Arguments null");
    code = curl_easy_setopt(handle, CURLOPT_DEBUGFUNCTION, debug_memorystruct);
    if (code == CURLE_OK)
        code = curl_easy_setopt(handle, CURLOPT_DEBUGDATA, mem);
    if (code == CURLE_OK)
        code = curl_easy_setopt(handle, CURLOPT_VERBOSE, 1L);
    return append_error(code);
}

SHIM_EXPORT void safe_curlresponse_free(struct curlresponse *response)
{
    if (response == NULL)
        return;
    safe_free_memorystruct(response->response);
    safe_free_memorystruct(response->headers);
    safe_free_memorystruct(response->debug);
    free(response);
}

/* Performs the transfer set up on handle, collecting body, headers and debug text in memory. */
SHIM_EXPORT struct curlresponse *safe_curlresponse(CURL *handle)
{
    char *error;
    long status = 0;
    struct curlresponse *response = calloc(1, sizeof(struct curlresponse));
    if (response == NULL)
        return NULL;
    response->response = safe_init_memorystruct();
    response->headers = safe_init_memorystruct();
    response->debug = safe_init_memorystruct();
    if (response->response == NULL || response->headers == NULL || response->debug == NULL) {
        safe_curlresponse_free(response);
        return NULL;
    }
    response->perform_code = CURLE_FAILED_INIT;
    error = safe_append_memorystruct(handle, CURLOPT_WRITEFUNCTION, CURLOPT_WRITEDATA, response->response);
    if (error == NULL)
        error = safe_append_memorystruct(handle, CURLOPT_HEADERFUNCTION, CURLOPT_HEADERDATA, response->headers);
    if (error == NULL)
        error = safe_append_memorystruct_debug(handle, response->debug);
    if (error != NULL) {
        append_memorystruct(response->debug, error, strlen(error));
        free(error);
        return response;
    }
    response->perform_code = curl_easy_perform(handle);
    curl_easy_getinfo(handle, CURLINFO_RESPONSE_CODE, &status);
    response->http_status_code = status;
    /* The buffers belong to the response now: the handle must not write to them again. */
    curl_easy_setopt(handle, CURLOPT_WRITEFUNCTION, NULL);
    curl_easy_setopt(handle, CURLOPT_WRITEDATA, NULL);
    curl_easy_setopt(handle, CURLOPT_HEADERFUNCTION, NULL);
    curl_easy_setopt(handle, CURLOPT_HEADERDATA, NULL);
    curl_easy_setopt(handle, CURLOPT_DEBUGFUNCTION, NULL);
    curl_easy_setopt(handle, CURLOPT_DEBUGDATA, NULL);
    curl_easy_setopt(handle, CURLOPT_VERBOSE, 0L);
    return response;
}
