/* Native SQLite.Interop.dll for System.Data.SQLite 1.0.111 under Mono: its *_interop exports over SQLite3 Multiple Ciphers (libsqlite3mc), whose "rc4" cipher is System.Data.SQLite's own Password=/ChangePassword encryption. */
#include <string.h>
#include <sqlite3.h>

/* The plain sqlite3_* exports the managed library imports (sqlite3_step, sqlite3_key, sqlite3_rekey...) are found in
   libsqlite3mc, which this library links; only the *_interop ones are written here. */

#define CODEC_TYPE_RC4 5

int sqlite3mc_config(sqlite3 *db, const char *paramName, int newValue);

static int utf16_bytes(const void *p)
{
    const unsigned short *s = p;
    int n = 0;
    if (!s) return 0;
    while (s[n]) n++;
    return n * 2;
}

const char *interop_libversion(void) { return "1.0.111.0"; }
const char *interop_sourceid(void) { return "stubs/sqlite-interop over SQLite3 Multiple Ciphers"; }
int interop_compileoption_used(const char *name) { return 0; }
const char *interop_compileoption_get(int n) { return 0; }

int sqlite3_open_interop(const char *filename, const char *vfsName, int flags, int extFuncs, sqlite3 **ppdb)
{
    int ret = sqlite3_open_v2(filename, ppdb, flags, vfsName);
    /* a Password= or ChangePassword on this connection uses System.Data.SQLite's file format */
    if (ret == SQLITE_OK && ppdb && *ppdb)
        sqlite3mc_config(*ppdb, "default:cipher", CODEC_TYPE_RC4);
    return ret;
}

int sqlite3_open16_interop(const char *filename, const char *vfsName, int flags, int extFuncs, sqlite3 **ppdb)
{
    int ret = sqlite3_open_interop(filename, vfsName, flags, extFuncs, ppdb);
    if (ret == SQLITE_OK && ppdb && *ppdb)
        sqlite3_exec(*ppdb, "PRAGMA encoding = 'UTF-16';", 0, 0, 0);
    return ret;
}

int sqlite3_close_interop(sqlite3 *db) { return sqlite3_close_v2(db); }
int sqlite3_changes_interop(sqlite3 *db) { return sqlite3_changes(db); }
int sqlite3_finalize_interop(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
int sqlite3_reset_interop(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }
int sqlite3_backup_finish_interop(sqlite3_backup *p) { return sqlite3_backup_finish(p); }
int sqlite3_blob_close_interop(sqlite3_blob *p) { return sqlite3_blob_close(p); }
int sqlite3_malloc_size_interop(void *p) { return (int)sqlite3_msize(p); }

const char *sqlite3_errmsg_interop(sqlite3 *db, int *plen)
{
    const char *pval = sqlite3_errmsg(db);
    *plen = pval ? (int)strlen(pval) : 0;
    return pval;
}

int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nbytes, sqlite3_stmt **ppstmt, const char **pztail, int *plen)
{
    int n = sqlite3_prepare_v2(db, sql, nbytes, ppstmt, pztail);
    *plen = (*pztail != 0) ? (int)strlen(*pztail) : 0;
    return n;
}

#define UTF8_TEXT(name, call) \
    const char *name(sqlite3_stmt *stmt, int i, int *plen) { const char *pval = (const char *)call(stmt, i); *plen = pval ? (int)strlen(pval) : 0; return pval; }
#define UTF16_TEXT(name, call) \
    const void *name(sqlite3_stmt *stmt, int i, int *plen) { const void *pval = call(stmt, i); *plen = utf16_bytes(pval); return pval; }

UTF8_TEXT(sqlite3_bind_parameter_name_interop, sqlite3_bind_parameter_name)
UTF8_TEXT(sqlite3_column_name_interop, sqlite3_column_name)
UTF16_TEXT(sqlite3_column_name16_interop, sqlite3_column_name16)
UTF8_TEXT(sqlite3_column_decltype_interop, sqlite3_column_decltype)
UTF16_TEXT(sqlite3_column_decltype16_interop, sqlite3_column_decltype16)
UTF8_TEXT(sqlite3_column_database_name_interop, sqlite3_column_database_name)
UTF16_TEXT(sqlite3_column_database_name16_interop, sqlite3_column_database_name16)
UTF8_TEXT(sqlite3_column_table_name_interop, sqlite3_column_table_name)
UTF16_TEXT(sqlite3_column_table_name16_interop, sqlite3_column_table_name16)
UTF8_TEXT(sqlite3_column_origin_name_interop, sqlite3_column_origin_name)
UTF16_TEXT(sqlite3_column_origin_name16_interop, sqlite3_column_origin_name16)

const char *sqlite3_column_text_interop(sqlite3_stmt *stmt, int i, int *plen)
{
    const char *pval = (const char *)sqlite3_column_text(stmt, i);
    *plen = pval ? sqlite3_column_bytes(stmt, i) : 0;
    return pval;
}

const void *sqlite3_column_text16_interop(sqlite3_stmt *stmt, int i, int *plen)
{
    const void *pval = sqlite3_column_text16(stmt, i);
    *plen = pval ? sqlite3_column_bytes16(stmt, i) : 0;
    return pval;
}

const char *sqlite3_value_text_interop(sqlite3_value *val, int *plen)
{
    const char *pval = (const char *)sqlite3_value_text(val);
    *plen = pval ? sqlite3_value_bytes(val) : 0;
    return pval;
}

const void *sqlite3_value_text16_interop(sqlite3_value *val, int *plen)
{
    const void *pval = sqlite3_value_text16(val);
    *plen = pval ? sqlite3_value_bytes16(val) : 0;
    return pval;
}

int sqlite3_table_column_metadata_interop(sqlite3 *db, const char *zDbName, const char *zTableName, const char *zColumnName,
    char **pzDataType, char **pzCollSeq, int *pNotNull, int *pPrimaryKey, int *pAutoinc, int *pdtLen, int *pcsLen)
{
    int n = sqlite3_table_column_metadata(db, zDbName, zTableName, zColumnName, (const char **)pzDataType, (const char **)pzCollSeq, pNotNull, pPrimaryKey, pAutoinc);
    *pdtLen = (*pzDataType != 0) ? (int)strlen(*pzDataType) : 0;
    *pcsLen = (*pzCollSeq != 0) ? (int)strlen(*pzCollSeq) : 0;
    return n;
}

int sqlite3_create_function_interop(sqlite3 *db, const char *zFunctionName, int nArg, int eTextRep, void *pvUser,
    void (*func)(sqlite3_context *, int, sqlite3_value **), void (*funcstep)(sqlite3_context *, int, sqlite3_value **),
    void (*funcfinal)(sqlite3_context *), int needCollSeq)
{
    if (eTextRep == SQLITE_UTF16)
        eTextRep = SQLITE_UTF16LE;
    return sqlite3_create_function(db, zFunctionName, nArg, eTextRep, pvUser, func, funcstep, funcfinal);
}
