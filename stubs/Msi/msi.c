/*
 * Stand-in for Windows Installer (msi.dll), built as libmsi.so so that WiX DTF
 * (Microsoft.Deployment.WindowsInstaller.dll) finds it under Mono on Linux. It holds only the
 * entry points that the setup program (006) reaches through DTF, and does their work in a
 * plain form:
 *  - a "package" is a text file with [Property], [File] and [ActionText] sections (not an OLE
 *    database); MsiOpenDatabase/MsiDatabaseOpenView answer SELECT `Value` FROM `Property` ...;
 *  - installed products live under $HOME/.msi-standin: Products/<ProductCode>.ini (registration),
 *    Installer/<ProductCode>.msi (cached package) and ProgramFiles/<INSTALLFOLDER> (the files,
 *    written as small placeholders);
 *  - MsiInstallProduct (REMOVE=ALL removes) and MsiConfigureProductEx (INSTALLSTATE_ABSENT)
 *    run InstallValidate, InstallFiles or RemoveFiles, RegisterProduct or UnregisterProduct and
 *    send ActionStart, ActionData, Progress and FilesInUse records to the external UI handler;
 *  - files of the product that a running process holds open (/proc/<pid>/fd, /proc/<pid>/exe)
 *    are reported as files in use; when the handler lets the installation go on, the result is
 *    3010 (restart required), as Windows Installer returns when it must replace them at restart;
 *  - removal needs the cached package (1612 when it is gone), as Windows Installer does.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <dirent.h>
#include <unistd.h>
#include <time.h>
#include <sys/stat.h>

typedef uint16_t WCHAR;
typedef int (*UIHANDLER)(void *ctx, unsigned type, int hrec);

#define OK 0
#define ERROR_OPEN_FAILED 110
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_HANDLE 6
#define ERROR_INSTALL_USEREXIT 1602
#define ERROR_INSTALL_FAILURE 1603
#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608
#define ERROR_INSTALL_SOURCE_ABSENT 1612
#define ERROR_BAD_QUERY_SYNTAX 1615
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619
#define ERROR_SUCCESS_REBOOT_REQUIRED 3010
#define ERROR_CALL_NOT_IMPLEMENTED 120
#define MSI_NULL_INTEGER ((int)0x80000000)

#define MSG_FILESINUSE 0x05000000u
#define MSG_ACTIONSTART 0x08000000u
#define MSG_ACTIONDATA 0x09000000u
#define MSG_PROGRESS 0x0A000000u
#define IDOK 1
#define IDCANCEL 2
#define IDRETRY 4

/* ---- strings ---------------------------------------------------------------------------- */

static char *w2u(const WCHAR *w)
{
	size_t n = 0, i, o = 0;
	char *s;
	if (!w) return NULL;
	while (w[n]) n++;
	s = malloc(n * 3 + 1);
	for (i = 0; i < n; i++) {
		uint32_t c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) { c = 0x10000 + ((c - 0xD800) << 10) + (w[i + 1] - 0xDC00); i++; }
		if (c < 0x80) s[o++] = (char)c;
		else if (c < 0x800) { s[o++] = 0xC0 | (c >> 6); s[o++] = 0x80 | (c & 63); }
		else if (c < 0x10000) { s[o++] = 0xE0 | (c >> 12); s[o++] = 0x80 | ((c >> 6) & 63); s[o++] = 0x80 | (c & 63); }
		else { s[o++] = 0xF0 | (c >> 18); s[o++] = 0x80 | ((c >> 12) & 63); s[o++] = 0x80 | ((c >> 6) & 63); s[o++] = 0x80 | (c & 63); }
	}
	s[o] = 0;
	return s;
}

static size_t u2w(const char *s, WCHAR *w)
{
	const unsigned char *p = (const unsigned char *)s;
	size_t o = 0;
	while (*p) {
		uint32_t c = *p++;
		if (c >= 0xF0) { c = ((c & 7) << 18) | ((p[0] & 63) << 12) | ((p[1] & 63) << 6) | (p[2] & 63); p += 3; }
		else if (c >= 0xE0) { c = ((c & 15) << 12) | ((p[0] & 63) << 6) | (p[1] & 63); p += 2; }
		else if (c >= 0xC0) { c = ((c & 31) << 6) | (p[0] & 63); p += 1; }
		if (c >= 0x10000) { if (w) { w[o] = 0xD800 + ((c - 0x10000) >> 10); w[o + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF); } o += 2; }
		else { if (w) w[o] = (WCHAR)c; o++; }
	}
	return o;
}

/* Copies s into an MSI output buffer: ERROR_MORE_DATA and the needed length when it is too small. */
static unsigned put_str(const char *s, WCHAR *buf, uint32_t *cch)
{
	size_t n = u2w(s ? s : "", NULL);
	if (!cch) return buf ? ERROR_INVALID_PARAMETER : OK;
	if (!buf) { *cch = (uint32_t)n; return OK; }
	if (*cch <= n) { *cch = (uint32_t)n; return ERROR_MORE_DATA; }
	u2w(s ? s : "", buf);
	buf[n] = 0;
	*cch = (uint32_t)n;
	return OK;
}

/* ---- key=value tables, packages, handles ------------------------------------------------- */

typedef struct { int n; char **k, **v; } table;

static void tset(table *t, const char *k, const char *v)
{
	int i;
	for (i = 0; i < t->n; i++)
		if (!strcmp(t->k[i], k)) { free(t->v[i]); t->v[i] = strdup(v); return; }
	t->k = realloc(t->k, sizeof(char *) * (t->n + 1));
	t->v = realloc(t->v, sizeof(char *) * (t->n + 1));
	t->k[t->n] = strdup(k);
	t->v[t->n++] = strdup(v);
}

static const char *tget(const table *t, const char *k)
{
	int i;
	for (i = 0; i < t->n; i++)
		if (!strcmp(t->k[i], k)) return t->v[i];
	return NULL;
}

static void tfree(table *t)
{
	int i;
	for (i = 0; i < t->n; i++) { free(t->k[i]); free(t->v[i]); }
	free(t->k); free(t->v);
	t->n = 0; t->k = t->v = NULL;
}

typedef struct { table prop, actiontext, file; } package;

static void pkg_free(package *p) { tfree(&p->prop); tfree(&p->actiontext); tfree(&p->file); }

static int pkg_load(const char *path, package *p)
{
	char line[4096], *sec = NULL, *eq;
	FILE *f = fopen(path, "r");
	memset(p, 0, sizeof(*p));
	if (!f) return -1;
	while (fgets(line, sizeof line, f)) {
		size_t n = strlen(line);
		while (n && (line[n - 1] == '\n' || line[n - 1] == '\r' || line[n - 1] == ' ')) line[--n] = 0;
		if (!n || line[0] == ';') continue;
		if (line[0] == '[') { free(sec); sec = strdup(line); continue; }
		if (!sec) continue;
		if (!strcmp(sec, "[File]")) { tset(&p->file, line, ""); continue; }
		if (!(eq = strchr(line, '='))) continue;
		*eq = 0;
		if (!strcmp(sec, "[Property]")) tset(&p->prop, line, eq + 1);
		else if (!strcmp(sec, "[ActionText]")) tset(&p->actiontext, line, eq + 1);
	}
	free(sec);
	fclose(f);
	return tget(&p->prop, "ProductCode") ? 0 : -1;
}

enum { H_FREE, H_RECORD, H_DB, H_VIEW };
typedef struct { int n; char **f; } record;
typedef struct { int db; char *name; int param, done; } view;
typedef struct { int kind; void *p; } handle;
static handle handles[4096];

static int h_new(int kind, void *p)
{
	int i;
	for (i = 1; i < 4096; i++)
		if (handles[i].kind == H_FREE) { handles[i].kind = kind; handles[i].p = p; return i; }
	return 0;
}

static void *h_get(int h, int kind) { return (h > 0 && h < 4096 && handles[h].kind == kind) ? handles[h].p : NULL; }

static record *rec_new(int n, int *h)
{
	record *r = calloc(1, sizeof(record));
	r->n = n;
	r->f = calloc(n + 1, sizeof(char *));
	*h = h_new(H_RECORD, r);
	return r;
}

static void rec_set(record *r, int i, const char *s) { if (i <= r->n) { free(r->f[i]); r->f[i] = s ? strdup(s) : NULL; } }
static void rec_seti(record *r, int i, int v) { char b[16]; snprintf(b, sizeof b, "%d", v); rec_set(r, i, b); }

/* ---- state -------------------------------------------------------------------------------- */

static unsigned ui_level = 1;
static UIHANDLER ui_handler;
static unsigned ui_filter;
static void *ui_context;
static char *log_path;
static int log_append;

static char *root_path(const char *sub, const char *name, const char *ext)
{
	const char *home = getenv("HOME");
	char *s = malloc(4096);
	snprintf(s, 4096, "%s/.msi-standin/%s%s%s%s", home ? home : "/tmp", sub, name ? "/" : "", name ? name : "", ext ? ext : "");
	return s;
}

static void mkdirs(const char *path)
{
	char *s = strdup(path), *p;
	for (p = s + 1; *p; p++)
		if (*p == '/') { *p = 0; mkdir(s, 0755); *p = '/'; }
	mkdir(s, 0755);
	free(s);
}

static int copy_file(const char *from, const char *to)
{
	char buf[65536];
	size_t n;
	FILE *a = fopen(from, "rb"), *b;
	if (!a) return -1;
	if (!(b = fopen(to, "wb"))) { fclose(a); return -1; }
	while ((n = fread(buf, 1, sizeof buf, a)) > 0) fwrite(buf, 1, n, b);
	fclose(a);
	return fclose(b);
}

static void log_line(FILE *log, const char *fmt, const char *a, const char *b)
{
	char t[16];
	time_t now = time(NULL);
	if (!log) return;
	strftime(t, sizeof t, "%H:%M:%S", localtime(&now));
	fprintf(log, "MSI (s) [%s]: ", t);
	fprintf(log, fmt, a ? a : "", b ? b : "");
	fputc('\n', log);
}

/* Sends a record to the external UI handler when its filter takes this message type. */
static int ui_send(unsigned type, int h)
{
	int r = 0;
	if (ui_handler && (ui_filter & (1u << (type >> 24))))
		r = ui_handler(ui_context, type, h);
	return r;
}

static void record_free(int h)
{
	record *r = h_get(h, H_RECORD);
	int i;
	if (!r) return;
	for (i = 0; i <= r->n; i++) free(r->f[i]);
	free(r->f); free(r);
	handles[h].kind = H_FREE;
}

static void send_action(FILE *log, const package *p, const char *action)
{
	int h;
	const char *text = tget(&p->actiontext, action);
	record *r = rec_new(3, &h);
	rec_set(r, 1, action);
	rec_set(r, 2, text ? text : action);
	log_line(log, "Action start: %s.", action, NULL);
	ui_send(MSG_ACTIONSTART, h);
	record_free(h);
}

static void send_progress(int kind, int a, int b)
{
	int h;
	record *r = rec_new(4, &h);
	rec_seti(r, 1, kind);
	rec_seti(r, 2, a);
	rec_seti(r, 3, b);
	rec_seti(r, 4, 0);
	ui_send(MSG_PROGRESS, h);
	record_free(h);
}

static char *target_path(const package *p, const char *file)
{
	const char *dir = tget(&p->prop, "INSTALLFOLDER");
	char *base = root_path("ProgramFiles", dir ? dir : tget(&p->prop, "ProductName"), NULL), *s, *q;
	for (q = base; *q; q++) if (*q == '\\') *q = '/';
	if (!file) return base;
	s = malloc(strlen(base) + strlen(file) + 2);
	sprintf(s, "%s/%s", base, file);
	free(base);
	return s;
}

/* Lists the processes that hold one of the product's files open: pairs of (name, description). */
static int files_in_use(const package *p, table *procs)
{
	DIR *d = opendir("/proc");
	struct dirent *e;
	char link[600], *dir = target_path(p, NULL);
	size_t dl = strlen(dir);
	while (d && (e = readdir(d))) {
		char path[300], name[256] = "";
		int pid = atoi(e->d_name), hit = 0;
		DIR *fd;
		struct dirent *fe;
		ssize_t n;
		FILE *c;
		if (pid <= 0 || pid == getpid()) continue;
		snprintf(path, sizeof path, "/proc/%d/exe", pid);
		if ((n = readlink(path, link, sizeof link - 1)) > 0) { link[n] = 0; hit = !strncmp(link, dir, dl) && link[dl] == '/'; }
		snprintf(path, sizeof path, "/proc/%d/fd", pid);
		if (!hit && (fd = opendir(path))) {
			while (!hit && (fe = readdir(fd))) {
				char fp[600];
				snprintf(fp, sizeof fp, "%s/%s", path, fe->d_name);
				if ((n = readlink(fp, link, sizeof link - 1)) > 0) { link[n] = 0; hit = !strncmp(link, dir, dl) && link[dl] == '/'; }
			}
			closedir(fd);
		}
		if (!hit) continue;
		snprintf(path, sizeof path, "/proc/%d/comm", pid);
		if ((c = fopen(path, "r"))) { if (fgets(name, sizeof name, c)) name[strcspn(name, "\n")] = 0; fclose(c); }
		snprintf(link, sizeof link, "%s (%d)", name, pid);
		tset(procs, name, link);
	}
	if (d) closedir(d);
	free(dir);
	return procs->n;
}

/* InstallValidate: asks the UI about files in use; -1 = cancelled, 1 = go on with files in use. */
static int validate(FILE *log, const package *p)
{
	for (;;) {
		table procs = {0};
		int h, i, answer;
		record *r;
		if (!files_in_use(p, &procs)) return 0;
		r = rec_new(procs.n * 2, &h);
		for (i = 0; i < procs.n; i++) { rec_set(r, 2 * i + 1, procs.k[i]); rec_set(r, 2 * i + 2, procs.v[i]); }
		log_line(log, "Files in use: %s", procs.v[0], NULL);
		answer = ui_send(MSG_FILESINUSE, h);
		record_free(h);
		tfree(&procs);
		if (answer == IDRETRY) continue;
		if (answer == IDCANCEL) return -1;
		return 1;
	}
}

static unsigned run(const package *p, const char *cached, int remove)
{
	FILE *log = log_path ? fopen(log_path, log_append ? "a" : "w") : NULL;
	const char *code = tget(&p->prop, "ProductCode");
	char *reg = root_path("Products", code, ".ini"), *dir;
	int i, inuse, total = p->file.n + 1;
	unsigned result = OK;
	log_line(log, "Product: %s %s", tget(&p->prop, "ProductName"), tget(&p->prop, "ProductVersion"));
	send_action(log, p, "InstallValidate");
	if ((inuse = validate(log, p)) < 0) { result = ERROR_INSTALL_USEREXIT; goto done; }
	send_progress(0, total, 0);
	send_action(log, p, remove ? "RemoveFiles" : "InstallFiles");
	dir = target_path(p, NULL);
	mkdirs(dir);
	for (i = 0; i < p->file.n; i++) {
		char *t = target_path(p, p->file.k[i]);
		int h;
		record *r = rec_new(1, &h);
		rec_set(r, 1, t);
		ui_send(MSG_ACTIONDATA, h);
		record_free(h);
		if (remove) unlink(t);
		else {
			FILE *f = fopen(t, "w");
			if (!f) { free(t); free(dir); result = ERROR_INSTALL_FAILURE; goto done; }
			fprintf(f, "%s %s\n", p->file.k[i], tget(&p->prop, "ProductVersion"));
			fclose(f);
		}
		log_line(log, "File: %s", t, NULL);
		free(t);
		send_progress(2, 1, 0);
	}
	if (remove) rmdir(dir);
	free(dir);
	send_action(log, p, remove ? "UnregisterProduct" : "RegisterProduct");
	if (remove) {
		char *c = root_path("Installer", code, ".msi");
		unlink(reg);
		unlink(c);
		free(c);
	}
	else {
		char *c = root_path("Installer", code, ".msi"), *d = root_path("Products", NULL, NULL);
		FILE *f;
		mkdirs(d);
		free(d);
		d = root_path("Installer", NULL, NULL);
		mkdirs(d);
		free(d);
		if (strcmp(cached, c)) copy_file(cached, c);
		if (!(f = fopen(reg, "w"))) { free(c); result = ERROR_INSTALL_FAILURE; goto done; }
		fprintf(f, "[Property]\n");
		for (i = 0; i < p->prop.n; i++) fprintf(f, "%s=%s\n", p->prop.k[i], p->prop.v[i]);
		dir = target_path(p, NULL);
		fprintf(f, "InstallLocation=%s\nLocalPackage=%s\n", dir, c);
		free(dir);
		fclose(f);
		free(c);
	}
	send_progress(2, 1, 0);
	send_action(log, p, "InstallFinalize");
	if (inuse) result = ERROR_SUCCESS_REBOOT_REQUIRED;
done:
	log_line(log, "Installation completed with status: %s", result == OK ? "0" : result == 3010 ? "3010" : result == 1602 ? "1602" : "1603", NULL);
	if (log) fclose(log);
	free(reg);
	return result;
}

/* A registration (Products/<code>.ini), read as a package's Property table. */
static int product_load(const char *code, package *p)
{
	char *reg = root_path("Products", code, ".ini");
	int r = pkg_load(reg, p);
	free(reg);
	return r;
}

/* ---- msi.dll entry points --------------------------------------------------------------- */

unsigned MsiCloseHandle(int h)
{
	if (h_get(h, H_RECORD)) record_free(h);
	else if (h > 0 && h < 4096 && handles[h].kind == H_DB) { pkg_free(handles[h].p); free(handles[h].p); handles[h].kind = H_FREE; }
	else if (h > 0 && h < 4096 && handles[h].kind == H_VIEW) { free(((view *)handles[h].p)->name); free(handles[h].p); handles[h].kind = H_FREE; }
	else if (h != 0) return ERROR_INVALID_HANDLE;
	return OK;
}

/* The stand-in keeps no extended error records. */
int MsiGetLastErrorRecord(void) { return 0; }

int MsiCreateRecord(unsigned n) { int h; rec_new((int)n, &h); return h; }

unsigned MsiRecordGetFieldCount(int h) { record *r = h_get(h, H_RECORD); return r ? (unsigned)r->n : (unsigned)-1; }

int MsiRecordIsNull(int h, unsigned i) { record *r = h_get(h, H_RECORD); return !r || (int)i > r->n || !r->f[i] || !*r->f[i]; }

unsigned MsiRecordDataSize(int h, unsigned i)
{
	record *r = h_get(h, H_RECORD);
	return (!r || (int)i > r->n || !r->f[i]) ? 0 : (unsigned)u2w(r->f[i], NULL);
}

int MsiRecordGetInteger(int h, unsigned i)
{
	record *r = h_get(h, H_RECORD);
	char *end;
	long v;
	if (!r || (int)i > r->n || !r->f[i] || !*r->f[i]) return MSI_NULL_INTEGER;
	v = strtol(r->f[i], &end, 10);
	return *end ? MSI_NULL_INTEGER : (int)v;
}

unsigned MsiRecordGetStringW(int h, unsigned i, WCHAR *buf, uint32_t *cch)
{
	record *r = h_get(h, H_RECORD);
	if (!r) return ERROR_INVALID_HANDLE;
	return put_str((int)i <= r->n ? r->f[i] : NULL, buf, cch);
}

unsigned MsiRecordSetStringW(int h, unsigned i, const WCHAR *s)
{
	record *r = h_get(h, H_RECORD);
	char *u = w2u(s);
	if (!r || (int)i > r->n) { free(u); return ERROR_INVALID_PARAMETER; }
	rec_set(r, (int)i, u);
	free(u);
	return OK;
}

unsigned MsiRecordSetInteger(int h, unsigned i, int v)
{
	record *r = h_get(h, H_RECORD);
	if (!r || (int)i > r->n) return ERROR_INVALID_PARAMETER;
	if (v == MSI_NULL_INTEGER) rec_set(r, (int)i, NULL);
	else rec_seti(r, (int)i, v);
	return OK;
}

unsigned MsiRecordClearData(int h)
{
	record *r = h_get(h, H_RECORD);
	int i;
	if (!r) return ERROR_INVALID_HANDLE;
	for (i = 0; i <= r->n; i++) rec_set(r, i, NULL);
	return OK;
}

/* [n] in the template of field 0 takes field n; without a template: "1: v1 2: v2 ...". */
unsigned MsiFormatRecordW(int hinstall, int h, WCHAR *buf, uint32_t *cch)
{
	record *r = h_get(h, H_RECORD);
	char *out, *o;
	const char *t;
	int i;
	unsigned res;
	(void)hinstall;
	if (!r) return ERROR_INVALID_HANDLE;
	out = o = calloc(1, 65536);
	if (r->f[0] && *r->f[0]) {
		for (t = r->f[0]; *t && o - out < 60000; t++) {
			char *end;
			long n;
			if (*t == '[' && (n = strtol(t + 1, &end, 10)) > 0 && *end == ']' && n <= r->n) {
				o += snprintf(o, 65536 - (o - out), "%s", r->f[n] ? r->f[n] : "");
				t = end;
			}
			else *o++ = *t;
		}
	}
	else
		for (i = 1; i <= r->n; i++)
			if (r->f[i]) o += snprintf(o, 65536 - (o - out), "%s%d: %s", o == out ? "" : " ", i, r->f[i]);
	res = put_str(out, buf, cch);
	free(out);
	return res;
}

unsigned MsiOpenDatabaseW(const WCHAR *path, const void *persist, int *h)
{
	char *p = w2u(path);
	package *pkg = malloc(sizeof(package));
	(void)persist;
	if (pkg_load(p, pkg)) { pkg_free(pkg); free(pkg); free(p); return ERROR_OPEN_FAILED; }
	free(p);
	*h = h_new(H_DB, pkg);
	return OK;
}

/* Only the Property table is held: SELECT `Value` FROM `Property` WHERE `Property` = 'Name' (or ?). */
unsigned MsiDatabaseOpenViewW(int hdb, const WCHAR *query, int *h)
{
	char *q = w2u(query), *a, *b;
	view *v;
	if (!h_get(hdb, H_DB)) { free(q); return ERROR_INVALID_HANDLE; }
	if (!strstr(q, "FROM `Property`") || !(a = strstr(q, "WHERE `Property` ="))) { free(q); return ERROR_BAD_QUERY_SYNTAX; }
	v = calloc(1, sizeof(view));
	v->db = hdb;
	a += strlen("WHERE `Property` =");
	while (*a == ' ') a++;
	if (*a == '?') v->param = 1;
	else if (*a == '\'' && (b = strchr(a + 1, '\''))) { *b = 0; v->name = strdup(a + 1); }
	else { free(v); free(q); return ERROR_BAD_QUERY_SYNTAX; }
	free(q);
	*h = h_new(H_VIEW, v);
	return OK;
}

unsigned MsiViewExecute(int hview, int hrec)
{
	view *v = h_get(hview, H_VIEW);
	record *r = h_get(hrec, H_RECORD);
	if (!v) return ERROR_INVALID_HANDLE;
	if (v->param) { free(v->name); v->name = (r && r->n >= 1 && r->f[1]) ? strdup(r->f[1]) : NULL; }
	v->done = 0;
	return OK;
}

unsigned MsiViewFetch(int hview, int *hrec)
{
	view *v = h_get(hview, H_VIEW);
	package *p;
	const char *value;
	record *r;
	if (!v || !(p = h_get(v->db, H_DB))) return ERROR_INVALID_HANDLE;
	if (v->done || !v->name || !(value = tget(&p->prop, v->name))) { v->done = 1; return ERROR_NO_MORE_ITEMS; }
	v->done = 1;
	r = rec_new(1, hrec);
	rec_set(r, 1, value);
	return OK;
}

unsigned MsiSetInternalUI(unsigned level, void *hwnd)
{
	unsigned old = ui_level;
	(void)hwnd;
	ui_level = level;
	return old;
}

unsigned MsiSetExternalUIRecord(UIHANDLER handler, unsigned filter, void *context, UIHANDLER *prev)
{
	if (prev) *prev = ui_handler;
	ui_handler = handler;
	ui_filter = filter;
	ui_context = context;
	return OK;
}

unsigned MsiEnableLogW(unsigned mode, const WCHAR *file, unsigned attributes)
{
	free(log_path);
	log_path = (mode && file && *file) ? w2u(file) : NULL;
	log_append = attributes & 1;
	return OK;
}

int MsiQueryProductStateW(const WCHAR *product)
{
	char *code = w2u(product);
	package p;
	int state = product_load(code, &p) ? -1 : 5; /* INSTALLSTATE_UNKNOWN : INSTALLSTATE_DEFAULT */
	pkg_free(&p);
	free(code);
	return state;
}

unsigned MsiEnumRelatedProductsW(const WCHAR *upgrade, unsigned reserved, unsigned index, WCHAR *buf)
{
	char *u = w2u(upgrade), *dir = root_path("Products", NULL, NULL);
	struct dirent **list;
	int n = scandir(dir, &list, NULL, alphasort), i;
	unsigned found = 0, result = ERROR_NO_MORE_ITEMS;
	(void)reserved;
	for (i = 0; i < n; i++) {
		char *dot = strstr(list[i]->d_name, ".ini");
		package p;
		if (dot && result != OK) {
			*dot = 0;
			if (!product_load(list[i]->d_name, &p) && tget(&p.prop, "UpgradeCode") && !strcasecmp(tget(&p.prop, "UpgradeCode"), u) && found++ == index) {
				uint32_t cch = 39;
				put_str(list[i]->d_name, buf, &cch);
				result = OK;
			}
			pkg_free(&p);
		}
		free(list[i]);
	}
	if (n > 0) free(list);
	free(u);
	free(dir);
	return result;
}

unsigned MsiGetProductInfoW(const WCHAR *product, const WCHAR *property, WCHAR *buf, uint32_t *cch)
{
	char *code = w2u(product), *name = w2u(property);
	const char *value;
	package p;
	unsigned r;
	if (product_load(code, &p)) r = ERROR_UNKNOWN_PRODUCT;
	else {
		if (!strcmp(name, "VersionString")) name = (free(name), strdup("ProductVersion"));
		else if (!strcmp(name, "InstalledProductName")) name = (free(name), strdup("ProductName"));
		value = tget(&p.prop, name);
		r = value ? put_str(value, buf, cch) : ERROR_UNKNOWN_PROPERTY;
	}
	pkg_free(&p);
	free(code);
	free(name);
	return r;
}

unsigned MsiInstallProductW(const WCHAR *path, const WCHAR *commandLine)
{
	char *file = w2u(path), *cmd = w2u(commandLine);
	int remove = cmd && strstr(cmd, "REMOVE=ALL") != NULL;
	package p;
	unsigned r;
	if (pkg_load(file, &p)) r = ERROR_INSTALL_PACKAGE_OPEN_FAILED;
	else if (remove) {
		package reg;
		r = product_load(tget(&p.prop, "ProductCode"), &reg) ? ERROR_UNKNOWN_PRODUCT : run(&p, file, 1);
		pkg_free(&reg);
	}
	else r = run(&p, file, 0);
	pkg_free(&p);
	free(file);
	free(cmd);
	return r;
}

unsigned MsiConfigureProductExW(const WCHAR *product, int level, int state, const WCHAR *commandLine)
{
	char *code = w2u(product), *cached;
	package reg, p;
	unsigned r;
	(void)level; (void)commandLine;
	if (state != 2) { free(code); return ERROR_CALL_NOT_IMPLEMENTED; } /* only INSTALLSTATE_ABSENT */
	if (product_load(code, &reg)) r = ERROR_UNKNOWN_PRODUCT;
	else if (!(cached = (char *)tget(&reg.prop, "LocalPackage")) || pkg_load(cached, &p)) r = ERROR_INSTALL_SOURCE_ABSENT;
	else { r = run(&p, cached, 1); pkg_free(&p); }
	pkg_free(&reg);
	free(code);
	return r;
}

/* ---- kernel32 entry points that DTF calls for error texts (mapped here by
        Microsoft.Deployment.WindowsInstaller.dll.config): there are no message resources
        (msimsg.dll) here, so no text is found and DTF words the error by its number. ---- */

void *LoadLibraryExW(const WCHAR *name, void *file, unsigned flags) { (void)name; (void)file; (void)flags; return NULL; }

int FreeLibrary(void *module) { (void)module; return 1; }

unsigned FormatMessageW(unsigned flags, const void *source, unsigned id, unsigned lang, WCHAR *buf, unsigned size, void *args)
{
	(void)flags; (void)source; (void)id; (void)lang; (void)buf; (void)size; (void)args;
	return 0;
}
