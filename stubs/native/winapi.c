/*
 * Stand-in for the Windows DLLs that the program calls through [DllImport]
 * (user32, gdi32, shell32, winmm, dwmapi). Under Mono on Linux there are no such
 * DLLs; app.config maps their names here (<dllmap>). The window and GDI calls do the
 * plain thing: the program's windows belong to Mono's WinForms, not to a native
 * desktop. winmm's MCI keeps real per-alias state (open/play/pause/stop/seek/status)
 * with the position driven by the clock; nothing is sent to a sound device. A
 * "play ... notify" posts MM_MCINOTIFY to the callback window when play-back ends
 * (see "MM_MCINOTIFY" below); FlashWindowEx sets the window's X11 urgency hint.
 * Strings come in as UTF-8 (Mono marshals CharSet.Ansi/Auto that way on Linux).
 * Build: gcc -shared -fPIC -O2 -o libwinapi.so winapi.c
 */
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

/* ---------------- user32 ---------------- */

/* All the SendMessage overloads (IntPtr/int/ref struct/int[] arguments) land here. */
EXPORT intptr_t SendMessage(void *hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam) { return 0; }
EXPORT void keybd_event(uint8_t bVk, uint8_t bScan, uint32_t dwFlags, uintptr_t dwExtraInfo) { }
/* 0 = nothing measured or drawn; LabelHelper then keeps the label's height. */
EXPORT int DrawText(void *hdc, const char *lpStr, int nCount, void *lpRect, uint32_t wFormat) { return 0; }
EXPORT int GetScrollPos(void *hWnd, int nBar) { return 0; }
EXPORT int SetScrollPos(void *hWnd, int nBar, int nPos, int bRedraw) { return 0; }
EXPORT int ShowWindow(void *hWnd, int nCmdShow) { return 0; }
EXPORT void *GetDesktopWindow(void) { return NULL; }
EXPORT void *GetForegroundWindow(void) { return NULL; }
EXPORT void *GetAncestor(void *hWnd, uint32_t gaFlags) { return NULL; }
/* No display scaling here: logical and physical points are the same, the point is left as is. */
EXPORT int LogicalToPhysicalPoint(void *hWnd, void *lpPoint) { return 1; }
EXPORT int PhysicalToLogicalPoint(void *hWnd, void *lpPoint) { return 1; }

/* ---------------- gdi32 ---------------- */

EXPORT int DeleteObject(void *hObject) { return 0; }
EXPORT void *SelectObject(void *hdc, void *hObject) { return NULL; }

/* ---------------- dwmapi (desktop composition is off) ---------------- */

EXPORT int32_t DwmIsCompositionEnabled(int32_t *pfEnabled) { if (pfEnabled) *pfEnabled = 0; return 0; }
EXPORT int32_t DwmExtendFrameIntoClientArea(void *hWnd, const void *pMarInset) { return (int32_t)0x80263001; /* DWM_E_COMPOSITIONDISABLED */ }

/* ---------------- shell32 ---------------- */

static void env_or(char *out, size_t n, const char *var, const char *home, const char *sub)
{
	const char *v = var ? getenv(var) : NULL;
	if (v && *v) snprintf(out, n, "%s", v);
	else snprintf(out, n, "%s%s", home, sub);
}

/* CSIDL values as Mono's Environment.GetFolderPath places them on Linux. The caller passes a
 * buffer of MAX_PATH (260) chars, as the Windows API asks. */
EXPORT int32_t SHGetFolderPath(void *hwndOwner, int nFolder, void *hToken, uint32_t dwFlags, char *pszPath)
{
	char p[4096];
	const char *home = getenv("HOME");
	if (!home || !*home) home = "/";
	switch (nFolder & 0xff) {
	case 0: case 16: snprintf(p, sizeof p, "%s/Desktop", home); break;       /* Desktop, DesktopDirectory */
	case 5: case 40: snprintf(p, sizeof p, "%s", home); break;               /* Personal, Profile */
	case 12: snprintf(p, sizeof p, "%s/Documents", home); break;             /* MyDocuments */
	case 13: snprintf(p, sizeof p, "%s/Music", home); break;
	case 14: snprintf(p, sizeof p, "%s/Videos", home); break;
	case 39: snprintf(p, sizeof p, "%s/Pictures", home); break;
	case 20: snprintf(p, sizeof p, "%s/.fonts", home); break;
	case 21: snprintf(p, sizeof p, "%s/Templates", home); break;
	case 26: env_or(p, sizeof p, "XDG_CONFIG_HOME", home, "/.config"); break; /* AppData */
	case 28: env_or(p, sizeof p, "XDG_DATA_HOME", home, "/.local/share"); break; /* LocalAppData */
	case 32: env_or(p, sizeof p, "XDG_CACHE_HOME", home, "/.cache"); break;  /* InternetCache */
	case 35: snprintf(p, sizeof p, "/usr/share"); break;                     /* CommonAppData */
	default:
		if (pszPath) pszPath[0] = 0;
		return (int32_t)0x80070057; /* E_INVALIDARG: no such folder on this host */
	}
	if (strlen(p) >= 260) return (int32_t)0x8007006F; /* HRESULT of ERROR_BUFFER_OVERFLOW */
	if (pszPath) strcpy(pszPath, p);
	return 0;
}

/* ---------------- winmm: PlaySound ---------------- */

/* Declared as returning long (64-bit) by the caller. Nothing is played. */
EXPORT int64_t PlaySound(const void *pszSound, void *hmod, uint32_t fdwSound) { return 1; }

/* ---------------- winmm: MCI ---------------- */

#define MCIERR_INVALID_DEVICE_ID       257
#define MCIERR_UNRECOGNIZED_KEYWORD    259
#define MCIERR_UNRECOGNIZED_COMMAND    261
#define MCIERR_INVALID_DEVICE_NAME     263
#define MCIERR_OUT_OF_MEMORY           264
#define MCIERR_MISSING_COMMAND_STRING  267
#define MCIERR_MISSING_STRING_ARGUMENT 269
#define MCIERR_BAD_INTEGER             270
#define MCIERR_MISSING_PARAMETER       273
#define MCIERR_FILE_NOT_FOUND          275
#define MCIERR_OUTOFRANGE              282
#define MCIERR_DUPLICATE_ALIAS         289
#define MCIERR_BAD_TIME_FORMAT         293
#define MCIERR_NO_CLOSING_QUOTE        294

enum { MODE_STOPPED, MODE_PLAYING, MODE_PAUSED };

typedef struct {
	int used;
	char alias[128];
	char path[PATH_MAX];
	int64_t length;      /* ms */
	int64_t pos;         /* ms at 'since' while playing, else the current position */
	int64_t since;       /* clock ms when play started or resumed */
	int mode;
	int repeat;
	int volume;          /* 0..1000 */
	int audio_on;
	uintptr_t notify;    /* window awaiting MM_MCINOTIFY for the current play, or 0 */
} Device;

#define MAX_DEVICES 64
static Device devices[MAX_DEVICES];
static pthread_mutex_t mci_lock = PTHREAD_MUTEX_INITIALIZER;

static int64_t now_ms(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

/* Brings a playing device up to the clock: the position advances, wraps when repeating, and
 * play-back stops at the end. */
static int64_t position(Device *d)
{
	if (d->mode == MODE_PLAYING) {
		int64_t p = d->pos + (now_ms() - d->since);
		if (p >= d->length) {
			if (d->repeat && d->length > 0) {
				p %= d->length;
			} else {
				p = d->length;
				d->mode = MODE_STOPPED;
			}
		}
		if (d->mode != MODE_PLAYING) d->pos = p;
		return p;
	}
	return d->pos;
}

static void freeze(Device *d, int mode)
{
	d->pos = position(d);
	d->mode = mode;
}

/* ---------------- winmm: MM_MCINOTIFY ----------------
 * Mono's WinForms (X11 driver) turns an X ClientMessage of type "_SWF_PostMessageAtom",
 * format 32, data.l = { hwnd, msg, wParam, lParam } into a posted window message; a window's
 * Handle there is its X window id. A notify thread sends these on its own X connection:
 * MCI_NOTIFY_SUCCESSFUL when a "play ... notify" reaches its end, MCI_NOTIFY_ABORTED when
 * play/stop/pause/seek/close interrupts it first. libX11 is loaded at run time; without it
 * or without a display the notices are dropped. */

#define MM_MCINOTIFY          0x03B9
#define MCI_NOTIFY_SUCCESSFUL 1
#define MCI_NOTIFY_ABORTED    4

typedef struct { int type; unsigned long serial; int send_event; void *display; unsigned long window;
	unsigned long message_type; int format; long l[5]; } XClientMessage;
typedef union { XClientMessage c; long pad[24]; } XEventBuf;   /* sizeof(XEvent) */
typedef struct { int extension, major_opcode, first_event, first_error; } XExtCodesBuf;

typedef struct { uintptr_t hwnd; int id, status; } Notice;
static Notice outbox[64];
static int outbox_n;
static pthread_cond_t notify_cond;
static int notifier_state; /* 0 not started, 1 running, -1 could not start */

/* Queues the notice of d's pending notify (mci_lock held). */
static void notify_end(Device *d, int status)
{
	if (!d->notify) return;
	if (outbox_n < (int)(sizeof outbox / sizeof outbox[0]))
		outbox[outbox_n++] = (Notice){ d->notify, (int)(d - devices) + 1, status };
	d->notify = 0;
	pthread_cond_signal(&notify_cond);
}

/* An error on our own connection (the window is gone) is dropped here rather than passed to
 * the process-wide X error handler (Mono's, or Xlib's default that exits). Xlib asks this hook
 * only for errors it reads while waiting for a reply, hence XSync after each send. */
static int x_ignore_error(void *dpy, void *err, void *codes, int *ret) { *ret = 0; return 1; }

/* A libX11 function, or NULL without libX11. */
static void *x_sym(const char *name)
{
	static void *x;
	if (!x) x = dlopen("libX11.so.6", RTLD_NOW | RTLD_LOCAL);
	return x ? dlsym(x, name) : NULL;
}

/* A connection of this library's own, its errors dropped; NULL without libX11 or a display.
 * Each thread that uses X opens its own (Xlib is not set up for threads here). */
static void *x_open(void)
{
	void *(*open)(const char *) = (void *(*)(const char *))x_sym("XOpenDisplay");
	XExtCodesBuf *(*addext)(void *) = (XExtCodesBuf *(*)(void *))x_sym("XAddExtension");
	void *(*seterr)(void *, int, void *) = (void *(*)(void *, int, void *))x_sym("XESetError");
	XExtCodesBuf *codes;
	void *dpy;
	if (!open || !addext || !seterr || !(dpy = open(NULL))) return NULL;
	if ((codes = addext(dpy))) seterr(dpy, codes->extension, (void *)x_ignore_error);
	return dpy;
}

static void x_post(const Notice *m)
{
	static void *dpy;
	static unsigned long atom;
	static int tried;
	static int (*send)(void *, unsigned long, int, long, void *);
	static int (*sync)(void *, int);
	if (!tried) {
		unsigned long (*intern)(void *, const char *, int) = (unsigned long (*)(void *, const char *, int))x_sym("XInternAtom");
		tried = 1;
		send = (int (*)(void *, unsigned long, int, long, void *))x_sym("XSendEvent");
		sync = (int (*)(void *, int))x_sym("XSync");
		if (!intern || !send || !sync || !(dpy = x_open())) return;
		atom = intern(dpy, "_SWF_PostMessageAtom", 0);
	}
	if (!dpy) return;
	XEventBuf ev;
	memset(&ev, 0, sizeof ev);
	ev.c.type = 33; /* ClientMessage */
	ev.c.display = dpy;
	ev.c.window = m->hwnd;
	ev.c.message_type = atom;
	ev.c.format = 32;
	ev.c.l[0] = (long)m->hwnd;
	ev.c.l[1] = MM_MCINOTIFY;
	ev.c.l[2] = m->status;
	ev.c.l[3] = m->id;
	send(dpy, m->hwnd, 0, 0, &ev); /* no event mask: to the client that made the window */
	sync(dpy, 0);
}

/* ---------------- user32: FlashWindowEx ----------------
 * The taskbar is the desktop's: a flashing window asks for attention the X11 way, with the
 * urgency hint of its WM_HINTS set; FLASHW_STOP clears it. A form's Handle is Mono's client
 * window inside the top-level one that carries WM_HINTS, so the hint goes on the nearest
 * window up from it that has them. Returns 0: the caption was not drawn as active before. */

#define FLASHW_STOP  0
#define XUrgencyHint (1L << 8)

typedef struct { uint32_t cbSize; void *hwnd; uint32_t dwFlags, uCount, dwTimeout; } FLASHWINFO;
typedef struct { long flags; int input, initial_state; unsigned long icon_pixmap, icon_window;
	int icon_x, icon_y; unsigned long icon_mask, window_group; } XWMHintsBuf;

EXPORT int FlashWindowEx(const FLASHWINFO *fi)
{
	static void *dpy;
	static int tried;
	static XWMHintsBuf *(*get)(void *, unsigned long);
	static int (*set)(void *, unsigned long, XWMHintsBuf *);
	static int (*tree)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned int *);
	static int (*xfree)(void *);
	static int (*sync)(void *, int);
	unsigned long w, root, parent, *kids;
	unsigned int n;
	XWMHintsBuf *h = NULL;
	if (!tried) {
		tried = 1;
		get = (XWMHintsBuf *(*)(void *, unsigned long))x_sym("XGetWMHints");
		set = (int (*)(void *, unsigned long, XWMHintsBuf *))x_sym("XSetWMHints");
		tree = (int (*)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned int *))x_sym("XQueryTree");
		xfree = (int (*)(void *))x_sym("XFree");
		sync = (int (*)(void *, int))x_sym("XSync");
		if (get && set && tree && xfree && sync) dpy = x_open();
	}
	if (!dpy || !fi) return 0;
	for (w = (unsigned long)(uintptr_t)fi->hwnd; w && !(h = get(dpy, w)); w = parent == root ? 0 : parent) {
		if (!tree(dpy, w, &root, &parent, &kids, &n)) break;
		if (kids) xfree(kids);
	}
	if (!h) return 0;
	if (fi->dwFlags == FLASHW_STOP) h->flags &= ~XUrgencyHint;
	else h->flags |= XUrgencyHint;
	set(dpy, w, h);
	xfree(h);
	sync(dpy, 0);
	return 0;
}

/* Sends the queued notices and those of plays that reached their end; sleeps until the
 * next end or the next queued notice. */
static void *notifier(void *arg)
{
	pthread_mutex_lock(&mci_lock);
	for (;;) {
		int64_t due = INT64_MAX;
		for (int i = 0; i < MAX_DEVICES; i++) {
			Device *d = &devices[i];
			if (!d->used || !d->notify) continue;
			position(d);
			if (d->mode != MODE_PLAYING) notify_end(d, MCI_NOTIFY_SUCCESSFUL);
			else if (!d->repeat && d->since + d->length - d->pos < due) due = d->since + d->length - d->pos;
		}
		if (outbox_n) {
			Notice batch[sizeof outbox / sizeof outbox[0]];
			int n = outbox_n;
			memcpy(batch, outbox, n * sizeof batch[0]);
			outbox_n = 0;
			pthread_mutex_unlock(&mci_lock);
			for (int i = 0; i < n; i++) x_post(&batch[i]);
			pthread_mutex_lock(&mci_lock);
		} else if (due == INT64_MAX) {
			pthread_cond_wait(&notify_cond, &mci_lock);
		} else {
			struct timespec ts = { (time_t)(due / 1000), (long)(due % 1000) * 1000000 };
			pthread_cond_timedwait(&notify_cond, &mci_lock, &ts);
		}
	}
	return NULL;
}

/* Starts the notify thread on first use (mci_lock held); its clock is now_ms's. */
static int start_notifier(void)
{
	pthread_condattr_t ca;
	pthread_attr_t ta;
	pthread_t t;
	if (notifier_state) return notifier_state > 0;
	pthread_condattr_init(&ca);
	pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
	pthread_cond_init(&notify_cond, &ca);
	pthread_attr_init(&ta);
	pthread_attr_setdetachstate(&ta, PTHREAD_CREATE_DETACHED);
	notifier_state = pthread_create(&t, &ta, notifier, NULL) == 0 ? 1 : -1;
	pthread_attr_destroy(&ta);
	return notifier_state > 0;
}

static uint32_t le32(const unsigned char *b) { return b[0] | b[1] << 8 | b[2] << 16 | (uint32_t)b[3] << 24; }

/* WAV: data bytes / byte rate from the RIFF chunks. */
static int64_t wav_length(FILE *f, long fsize)
{
	unsigned char ch[8], fmt[16];
	uint32_t byte_rate = 0;
	long at = 12;
	while (at + 8 <= fsize) {
		if (fseek(f, at, SEEK_SET) || fread(ch, 1, 8, f) != 8) break;
		uint32_t sz = le32(ch + 4);
		if (!memcmp(ch, "fmt ", 4) && sz >= 16 && fread(fmt, 1, 16, f) == 16) {
			byte_rate = le32(fmt + 8);
		} else if (!memcmp(ch, "data", 4)) {
			int64_t data = sz;
			if (data > fsize - at - 8) data = fsize - at - 8;
			return byte_rate ? data * 1000 / byte_rate : 0;
		}
		at += 8 + (long)sz + (sz & 1);
	}
	return 0;
}

/* MP3: from the first frame header; a Xing/Info frame count when present, else constant
 * bit rate over the bytes that follow the ID3v2 tag. */
static int64_t mp3_length(FILE *f, long fsize)
{
	static const int rates[2][16] = {
		{ 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 },  /* MPEG1 layer III */
		{ 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 }       /* MPEG2/2.5 layer III */
	};
	static const int srates[3] = { 44100, 48000, 32000 };
	unsigned char b[4096];
	long start = 0;
	size_t n;
	if (fseek(f, 0, SEEK_SET) || fread(b, 1, 10, f) != 10) return 0;
	if (!memcmp(b, "ID3", 3))
		start = 10 + ((b[6] & 0x7f) << 21 | (b[7] & 0x7f) << 14 | (b[8] & 0x7f) << 7 | (b[9] & 0x7f)) + ((b[5] & 0x10) ? 10 : 0);
	if (fseek(f, start, SEEK_SET)) return 0;
	n = fread(b, 1, sizeof b, f);
	for (size_t i = 0; i + 4 <= n; i++) {
		if (b[i] != 0xff || (b[i + 1] & 0xe0) != 0xe0) continue;
		int ver = (b[i + 1] >> 3) & 3;       /* 3 = MPEG1, 2 = MPEG2, 0 = MPEG2.5 */
		int layer = (b[i + 1] >> 1) & 3;     /* 1 = layer III */
		int bri = b[i + 2] >> 4, sri = (b[i + 2] >> 2) & 3;
		if (ver == 1 || layer != 1 || bri == 0 || bri == 15 || sri == 3) continue;
		int kbps = rates[ver == 3 ? 0 : 1][bri];
		int srate = srates[sri] >> (ver == 3 ? 0 : ver == 2 ? 1 : 2);
		int mono = (b[i + 3] >> 6) == 3;
		size_t side = ver == 3 ? (mono ? 17 : 32) : (mono ? 9 : 17);
		size_t x = i + 4 + side;
		if (x + 12 <= n && (!memcmp(b + x, "Xing", 4) || !memcmp(b + x, "Info", 4)) && (b[x + 7] & 1)) {
			uint32_t frames = (uint32_t)b[x + 8] << 24 | b[x + 9] << 16 | b[x + 10] << 8 | b[x + 11];
			int spf = ver == 3 ? 1152 : 576;
			return (int64_t)frames * spf * 1000 / srate;
		}
		return (int64_t)(fsize - start - (long)i) * 8 / kbps;
	}
	return 0;
}

/* Length in ms from the file's header: WAV and MP3; other files 0. */
static int64_t media_length(const char *path)
{
	unsigned char hdr[12];
	int64_t len = 0;
	FILE *f = fopen(path, "rb");
	if (!f) return 0;
	fseek(f, 0, SEEK_END);
	long fsize = ftell(f);
	fseek(f, 0, SEEK_SET);
	if (fread(hdr, 1, 12, f) == 12 && !memcmp(hdr, "RIFF", 4) && !memcmp(hdr + 8, "WAVE", 4))
		len = wav_length(f, fsize);
	else
		len = mp3_length(f, fsize);
	fclose(f);
	return len;
}

/* Splits the command into words; a double-quoted word keeps its spaces. */
static int tokenize(char *s, char **tok, int max, int *count)
{
	int n = 0;
	while (*s) {
		while (isspace((unsigned char)*s)) s++;
		if (!*s) break;
		if (n == max) return MCIERR_UNRECOGNIZED_KEYWORD;
		if (*s == '"') {
			char *end = strchr(++s, '"');
			if (!end) return MCIERR_NO_CLOSING_QUOTE;
			*end = 0;
			tok[n++] = s;
			s = end + 1;
		} else {
			tok[n++] = s;
			while (*s && !isspace((unsigned char)*s)) s++;
			if (*s) *s++ = 0;
		}
	}
	*count = n;
	return 0;
}

static Device *find(const char *alias)
{
	for (int i = 0; i < MAX_DEVICES; i++)
		if (devices[i].used && !strcasecmp(devices[i].alias, alias)) return &devices[i];
	return NULL;
}

static int parse_int(const char *s, int64_t *out)
{
	char *end;
	errno = 0;
	long long v = strtoll(s, &end, 10);
	if (!*s || *end || errno) return MCIERR_BAD_INTEGER;
	*out = v;
	return 0;
}

static int reply(char *buf, int size, const char *s)
{
	if (buf && size > 0) snprintf(buf, size, "%s", s);
	return 0;
}

static int reply_num(char *buf, int size, long long v)
{
	if (buf && size > 0) snprintf(buf, size, "%lld", v);
	return 0;
}

static int file_exists(const char *p)
{
	struct stat st;
	return stat(p, &st) == 0 && S_ISREG(st.st_mode);
}

static int mci_open(char **t, int n, char *buf, int size)
{
	char path[PATH_MAX];
	const char *alias = NULL;
	if (n < 2) return MCIERR_MISSING_PARAMETER;
	for (int i = 2; i < n; i++) {
		if (!strcasecmp(t[i], "alias") || !strcasecmp(t[i], "type") || !strcasecmp(t[i], "style") || !strcasecmp(t[i], "parent")) {
			if (i + 1 >= n) return MCIERR_MISSING_STRING_ARGUMENT;
			if (!strcasecmp(t[i], "alias")) alias = t[i + 1];
			i++;
		} else if (strcasecmp(t[i], "shareable") && strcasecmp(t[i], "wait") && strcasecmp(t[i], "notify")) {
			return MCIERR_UNRECOGNIZED_KEYWORD;
		}
	}
	if (!alias) alias = t[1];
	if (strlen(alias) >= sizeof devices[0].alias || strlen(t[1]) >= sizeof path) return MCIERR_OUTOFRANGE;
	if (find(alias)) return MCIERR_DUPLICATE_ALIAS;
	snprintf(path, sizeof path, "%s", t[1]);
	if (!file_exists(path)) {
		/* A Windows-style path: try it with '/' separators. */
		for (char *c = path; *c; c++) if (*c == '\\') *c = '/';
		if (!file_exists(path)) return MCIERR_FILE_NOT_FOUND;
	}
	for (int i = 0; i < MAX_DEVICES; i++) {
		Device *d = &devices[i];
		if (d->used) continue;
		memset(d, 0, sizeof *d);
		d->used = 1;
		snprintf(d->alias, sizeof d->alias, "%s", alias);
		snprintf(d->path, sizeof d->path, "%s", path);
		d->length = media_length(path);
		d->mode = MODE_STOPPED;
		d->volume = 1000;
		d->audio_on = 1;
		return reply_num(buf, size, i + 1); /* the device id */
	}
	return MCIERR_OUT_OF_MEMORY;
}

static int mci_play(Device *d, char **t, int n, uintptr_t hwnd)
{
	int64_t from = -1;
	int repeat = 0, notify = 0;
	for (int i = 2; i < n; i++) {
		if (!strcasecmp(t[i], "from")) {
			if (i + 1 >= n) return MCIERR_MISSING_PARAMETER;
			int r = parse_int(t[++i], &from);
			if (r) return r;
			if (from < 0 || from > d->length) return MCIERR_OUTOFRANGE;
		} else if (!strcasecmp(t[i], "repeat")) {
			repeat = 1;
		} else if (!strcasecmp(t[i], "notify")) {
			notify = 1;
		} else if (strcasecmp(t[i], "wait") && strcasecmp(t[i], "fullscreen")) {
			return MCIERR_UNRECOGNIZED_KEYWORD;
		}
	}
	freeze(d, MODE_STOPPED);
	notify_end(d, MCI_NOTIFY_ABORTED);
	if (notify && hwnd && start_notifier()) {
		d->notify = hwnd;
		pthread_cond_signal(&notify_cond);
	}
	if (from >= 0) d->pos = from;
	d->repeat = repeat;
	d->since = now_ms();
	d->mode = MODE_PLAYING;
	position(d); /* at the end already: stops at once */
	return 0;
}

static int mci_status(Device *d, char **t, int n, char *buf, int size)
{
	static const char *modes[] = { "stopped", "playing", "paused" };
	if (n < 3) return MCIERR_MISSING_PARAMETER;
	const char *item = t[2];
	int64_t p = position(d);
	if (!strcasecmp(item, "mode")) return reply(buf, size, modes[d->mode]);
	if (!strcasecmp(item, "position")) return reply_num(buf, size, p);
	if (!strcasecmp(item, "length")) return reply_num(buf, size, d->length);
	if (!strcasecmp(item, "volume")) return reply_num(buf, size, d->volume);
	if (!strcasecmp(item, "ready")) return reply(buf, size, "true");
	if (!strcasecmp(item, "time") && n > 3 && !strcasecmp(t[3], "format")) return reply(buf, size, "milliseconds");
	return MCIERR_UNRECOGNIZED_KEYWORD;
}

static int mci_command(char *cmd, char *buf, int size, uintptr_t hwnd)
{
	char *t[32];
	int n = 0, r;
	Device *d;
	if ((r = tokenize(cmd, t, 32, &n))) return r;
	if (n == 0) return MCIERR_MISSING_COMMAND_STRING;
	const char *verb = t[0];
	if (!strcasecmp(verb, "open")) return mci_open(t, n, buf, size);
	if (strcasecmp(verb, "play") && strcasecmp(verb, "pause") && strcasecmp(verb, "resume") && strcasecmp(verb, "stop")
			&& strcasecmp(verb, "close") && strcasecmp(verb, "seek") && strcasecmp(verb, "status") && strcasecmp(verb, "set")
			&& strcasecmp(verb, "setaudio") && strcasecmp(verb, "put"))
		return MCIERR_UNRECOGNIZED_COMMAND;
	if (n < 2) return MCIERR_MISSING_PARAMETER;
	if (!(d = find(t[1]))) return MCIERR_INVALID_DEVICE_NAME;

	if (!strcasecmp(verb, "play")) return mci_play(d, t, n, hwnd);
	if (!strcasecmp(verb, "status")) return mci_status(d, t, n, buf, size);
	if (!strcasecmp(verb, "pause")) { position(d); if (d->mode == MODE_PLAYING) freeze(d, MODE_PAUSED); notify_end(d, MCI_NOTIFY_ABORTED); return 0; }
	if (!strcasecmp(verb, "resume")) { if (d->mode == MODE_PAUSED) { d->since = now_ms(); d->mode = MODE_PLAYING; } return 0; }
	if (!strcasecmp(verb, "stop")) { freeze(d, MODE_STOPPED); notify_end(d, MCI_NOTIFY_ABORTED); return 0; }
	if (!strcasecmp(verb, "close")) { notify_end(d, MCI_NOTIFY_ABORTED); d->used = 0; return 0; }
	if (!strcasecmp(verb, "put")) return 0; /* no video window on this host */
	if (!strcasecmp(verb, "seek")) {
		int64_t to;
		if (n < 4 || strcasecmp(t[2], "to")) return MCIERR_MISSING_PARAMETER;
		if (!strcasecmp(t[3], "start")) to = 0;
		else if (!strcasecmp(t[3], "end")) to = d->length;
		else if ((r = parse_int(t[3], &to))) return r;
		if (to < 0 || to > d->length) return MCIERR_OUTOFRANGE;
		freeze(d, MODE_STOPPED);
		notify_end(d, MCI_NOTIFY_ABORTED);
		d->pos = to;
		return 0;
	}
	if (!strcasecmp(verb, "set")) {
		if (n < 5 || strcasecmp(t[2], "time") || strcasecmp(t[3], "format")) return MCIERR_UNRECOGNIZED_KEYWORD;
		if (strcasecmp(t[4], "ms") && strcasecmp(t[4], "milliseconds")) return MCIERR_BAD_TIME_FORMAT;
		return 0;
	}
	/* setaudio A volume to N | setaudio A on | setaudio A off */
	if (n == 3 && !strcasecmp(t[2], "on")) { d->audio_on = 1; return 0; }
	if (n == 3 && !strcasecmp(t[2], "off")) { d->audio_on = 0; return 0; }
	if (n == 5 && !strcasecmp(t[2], "volume") && !strcasecmp(t[3], "to")) {
		int64_t v;
		if ((r = parse_int(t[4], &v))) return r;
		if (v < 0 || v > 1000) return MCIERR_OUTOFRANGE;
		d->volume = (int)v;
		return 0;
	}
	return MCIERR_UNRECOGNIZED_KEYWORD;
}

/* hwndCallback receives MM_MCINOTIFY for "play ... notify" (see above). */
EXPORT int32_t mciSendString(const char *command, char *lpszReturnString, int cchReturn, void *hwndCallback)
{
	char *cmd;
	int r;
	if (lpszReturnString && cchReturn > 0) lpszReturnString[0] = 0;
	if (!command) return MCIERR_MISSING_COMMAND_STRING;
	if (!(cmd = strdup(command))) return MCIERR_OUT_OF_MEMORY;
	pthread_mutex_lock(&mci_lock);
	r = mci_command(cmd, lpszReturnString, cchReturn, (uintptr_t)hwndCallback);
	pthread_mutex_unlock(&mci_lock);
	free(cmd);
	return r;
}

EXPORT int32_t mciGetErrorString(int32_t err, char *buf, int size)
{
	const char *s;
	switch (err) {
	case MCIERR_INVALID_DEVICE_ID: s = "Invalid device ID."; break;
	case MCIERR_UNRECOGNIZED_KEYWORD: s = "Unknown command parameter."; break;
	case MCIERR_UNRECOGNIZED_COMMAND: s = "Unknown command."; break;
	case MCIERR_INVALID_DEVICE_NAME: s = "The specified device is not open or is not recognized by MCI."; break;
	case MCIERR_OUT_OF_MEMORY: s = "Not enough memory or device slots."; break;
	case MCIERR_MISSING_COMMAND_STRING: s = "No command was given."; break;
	case MCIERR_MISSING_STRING_ARGUMENT: s = "A string value is missing from the command."; break;
	case MCIERR_BAD_INTEGER: s = "A number in the command is not valid."; break;
	case MCIERR_MISSING_PARAMETER: s = "The command needs a parameter that was not given."; break;
	case MCIERR_FILE_NOT_FOUND: s = "Cannot find the specified file."; break;
	case MCIERR_OUTOFRANGE: s = "The value is out of range."; break;
	case MCIERR_DUPLICATE_ALIAS: s = "The alias is already in use."; break;
	case MCIERR_BAD_TIME_FORMAT: s = "The time format is not supported."; break;
	case MCIERR_NO_CLOSING_QUOTE: s = "A closing double quote is missing."; break;
	default:
		if (buf && size > 0) buf[0] = 0;
		return 0;
	}
	if (buf && size > 0) snprintf(buf, size, "%s", s);
	return 1;
}
