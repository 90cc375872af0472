/*
 * Stand-in for ITCLSConsumer.DLL, the Intermec Location Service consumer DLL,
 * and for the Location Service server and positioning device behind it, none
 * of which can be had here. It exports the 19 functions that LocationReceiver
 * declares with DllImport and plays back what the user writes in a text file.
 *
 * ITCLS_FEED names the feed, read at each LocSrvOpenHost, one line each
 * (blank lines and '#' lines are skipped):
 *   LAT LON ALT [LOCATIONID [DESCRIPTION...]]   a position fix
 *   ENTER ID / EXIT ID                          the device crosses into / out of region ID
 *   SHUTDOWN                                    the server shuts down
 * ITCLS_FEATURE_VERSION (default 2) is what LocSrvConsumerFeatureVersion returns.
 *
 * Built with gcc into ITCLSConsumer.DLL beside the assemblies that load it.
 * Strings from Mono (LPTStr) arrive as UTF-8 char*.
 */
#define _GNU_SOURCE
#include <locale.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define VERSION_TEXT "1.20-stub"
#define LOCATION_ID_SIZE 8
#define LOCATION_DESC_SIZE 128
#define PAUSE_USEC 100000

enum { FIX, ENTER, EXIT, SHUTDOWN };

typedef struct { int type; double lat, lon, alt; char id[33]; char desc[LOCATION_DESC_SIZE + 1]; } Entry;
typedef struct { double Latitude, Longitude, Altitude; } LocationDataC;
typedef struct { unsigned short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SYSTEMTIME;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int next_handle, session, msg_buffer, dispatcher;
static int subscribed, geofencing, shut_down;
static char *regions_xml;
static char log_file[1024];
static Entry *feed;
static int feed_len, cursor, current = -1;

/* Numbers in the feed and the GPX always use '.', whatever locale Mono set. */
static locale_t c_locale(void)
{
    static locale_t loc;
    if (!loc)
        loc = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
    return loc;
}

static void read_feed(FILE *f)
{
    char line[1024], word[16];
    locale_t old = uselocale(c_locale());
    free(feed);
    feed = NULL;
    feed_len = cursor = 0;
    current = -1;
    while (fgets(line, sizeof line, f)) {
        Entry e;
        char *p = line, *end;
        int n = 0;
        memset(&e, 0, sizeof e);
        line[strcspn(line, "\r\n")] = 0;
        while (*p == ' ' || *p == '\t')
            p++;
        if (*p == 0 || *p == '#' || sscanf(p, "%15s", word) != 1)
            continue;
        if (!strcmp(word, "ENTER") || !strcmp(word, "EXIT")) {
            e.type = word[1] == 'N' ? ENTER : EXIT;
            if (sscanf(p, "%*s %32s", e.id) != 1)
                continue;
        } else if (!strcmp(word, "SHUTDOWN")) {
            e.type = SHUTDOWN;
        } else {
            e.type = FIX;
            e.lat = strtod(p, &end);
            if (end == p) continue;
            e.lon = strtod(p = end, &end);
            if (end == p) continue;
            e.alt = strtod(p = end, &end);
            if (end == p) continue;
            if (sscanf(end, "%32s %n", e.id, &n) == 1)
                snprintf(e.desc, sizeof e.desc, "%s", end + n);
        }
        feed = realloc(feed, (feed_len + 1) * sizeof(Entry));
        feed[feed_len++] = e;
        if (e.type == FIX && current < 0)
            current = feed_len - 1;
    }
    uselocale(old);
}

static void xml_escape(char *out, size_t size, const char *in)
{
    size_t used = 0;
    for (; *in && used + 6 < size; in++) {
        const char *s = *in == '&' ? "&amp;" : *in == '<' ? "&lt;" : *in == '>' ? "&gt;" : NULL;
        if (s)
            used += sprintf(out + used, "%s", s);
        else
            out[used++] = *in;
    }
    out[used] = 0;
}

/* The position as the Location Service sends it: a GPX document with one wpt,
   stamped with the UTC time of the call. Fills st where it is given. */
static int gpx(char *raw, int *size, const Entry *e, SYSTEMTIME *st)
{
    struct timespec ts;
    struct tm tm;
    char when[32], name[200], desc[800];
    int len;
    locale_t old;
    clock_gettime(CLOCK_REALTIME, &ts);
    gmtime_r(&ts.tv_sec, &tm);
    strftime(when, sizeof when, "%Y-%m-%dT%H:%M:%SZ", &tm);
    if (st) {
        st->wYear = tm.tm_year + 1900; st->wMonth = tm.tm_mon + 1; st->wDayOfWeek = tm.tm_wday;
        st->wDay = tm.tm_mday; st->wHour = tm.tm_hour; st->wMinute = tm.tm_min;
        st->wSecond = tm.tm_sec; st->wMilliseconds = ts.tv_nsec / 1000000;
    }
    xml_escape(name, sizeof name, e->id);
    xml_escape(desc, sizeof desc, e->desc);
    old = uselocale(c_locale());
    len = snprintf(raw, *size, "<?xml version=\"1.0\"?><gpx version=\"1.1\" creator=\"ITCLSConsumer stand-in\">"
        "<wpt lat=\"%.7f\" lon=\"%.7f\"><ele>%.2f</ele><time>%s</time><name>%s</name><desc>%s</desc></wpt></gpx>",
        e->lat, e->lon, e->alt, when, name, desc);
    uselocale(old);
    if (len >= *size)
        return 7;
    *size = len;
    return 0;
}

static int fill(const Entry *e, LocationDataC *ld, char *raw, int *size, char *version,
    SYSTEMTIME *st, char *id, char *desc)
{
    ld->Latitude = e->lat;
    ld->Longitude = e->lon;
    ld->Altitude = e->alt;
    strcpy(version, VERSION_TEXT);
    if (id) {
        strncpy(id, e->id, LOCATION_ID_SIZE);
        id[LOCATION_ID_SIZE] = 0;
    }
    if (desc)
        snprintf(desc, LOCATION_DESC_SIZE + 1, "%s", e->desc);
    return gpx(raw, size, e, st);
}

/* Non-blocking requests: the current position, without moving on. */
static int request_now(int s, LocationDataC *ld, char *raw, int *size, char *version,
    SYSTEMTIME *st, char *id, char *desc)
{
    int rc;
    pthread_mutex_lock(&lock);
    if (!session || s != session)
        rc = 6;
    else if (current < 0)
        rc = 212;
    else
        rc = fill(&feed[current], ld, raw, size, version, st, id, desc);
    pthread_mutex_unlock(&lock);
    return rc;
}

/* Blocking requests (legacy path): move on to the next fix. */
static int request_next(int s, int msg, LocationDataC *ld, char *raw, int *size, char *version,
    SYSTEMTIME *st, char *id, char *desc)
{
    int rc = 212;
    usleep(PAUSE_USEC);
    pthread_mutex_lock(&lock);
    if (!session || s != session || msg != msg_buffer || shut_down)
        rc = 510;
    else
        while (cursor < feed_len) {
            Entry *e = &feed[cursor++];
            if (e->type == FIX) {
                current = cursor - 1;
                rc = fill(e, ld, raw, size, version, st, id, desc);
                break;
            }
            if (e->type == SHUTDOWN) {
                shut_down = 1;
                rc = 511;
                break;
            }
        }
    pthread_mutex_unlock(&lock);
    return rc;
}

int LocSrvConsumerFeatureVersion(void)
{
    const char *v = getenv("ITCLS_FEATURE_VERSION");
    return v ? atoi(v) : 2;
}

int LocSrvOpenHost(int *pSession, const char *uri, int logFormat, const char *logFile,
    long long maxLogSize, unsigned timeOut)
{
    const char *path = getenv("ITCLS_FEED");
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f)
        return 3;
    pthread_mutex_lock(&lock);
    read_feed(f);
    fclose(f);
    free(regions_xml);
    regions_xml = NULL;
    msg_buffer = dispatcher = subscribed = geofencing = shut_down = 0;
    snprintf(log_file, sizeof log_file, "%s", logFormat == 2 && logFile ? logFile : "");
    *pSession = session = ++next_handle;
    pthread_mutex_unlock(&lock);
    return 0;
}

int LocSrvRegisterConsumer(int s, unsigned timeOut) { return 0; }
int LocSrvDeregisterConsumer(int s, unsigned timeOut) { return 0; }

int LocSrvClose(int s)
{
    pthread_mutex_lock(&lock);
    if (s == session)
        session = msg_buffer = dispatcher = subscribed = geofencing = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

int forManagedRegisterCallback(int s, int *pMsgBuffer)
{
    pthread_mutex_lock(&lock);
    *pMsgBuffer = ++next_handle;
    if (s == session)
        msg_buffer = *pMsgBuffer;
    pthread_mutex_unlock(&lock);
    return 0;
}

int forManagedDeRegisterCallback(int s, int msg)
{
    pthread_mutex_lock(&lock);
    if (msg == msg_buffer)
        msg_buffer = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

int LocSrvInitForManaged(int s, int *pDispatcher)
{
    pthread_mutex_lock(&lock);
    *pDispatcher = ++next_handle;
    if (s == session)
        dispatcher = *pDispatcher;
    pthread_mutex_unlock(&lock);
    return 0;
}

int LocSrvDeinitForManaged(int d)
{
    pthread_mutex_lock(&lock);
    if (d == dispatcher)
        dispatcher = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

int LocSrvSubscribeLocationUpdate(int s, unsigned timeOut)
{
    pthread_mutex_lock(&lock);
    if (s == session)
        subscribed = 1;
    pthread_mutex_unlock(&lock);
    return 0;
}

int LocSrvUnsubscribeLocationUpdate(int s, unsigned timeOut)
{
    pthread_mutex_lock(&lock);
    if (s == session)
        subscribed = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

int LocSrvRequestLocationNonBlocking(int s, LocationDataC *ld, char *raw, int *size,
    char *version, SYSTEMTIME *st, int timeOut)
{
    return request_now(s, ld, raw, size, version, st, NULL, NULL);
}

int LocSrvRequestLocationNonBlockingV1(int s, LocationDataC *ld, char *raw, int *size,
    char *version, SYSTEMTIME *st, int timeOut, char *id, char *desc)
{
    return request_now(s, ld, raw, size, version, st, id, desc);
}

int LocSrvRequestLocationBlocking(int s, int msg, LocationDataC *ld, char *raw, int *size,
    char *version, SYSTEMTIME *st, int timeOut)
{
    return request_next(s, msg, ld, raw, size, version, st, NULL, NULL);
}

int LocSrvRequestLocationBlockingV1(int s, int msg, LocationDataC *ld, char *raw, int *size,
    char *version, SYSTEMTIME *st, int timeOut, char *id, char *desc)
{
    return request_next(s, msg, ld, raw, size, version, st, id, desc);
}

/* Is id a region (its <guid>) in the XML that geofencing was started with? */
static int region_started(const char *id)
{
    char tag[64];
    snprintf(tag, sizeof tag, "<guid>%s</guid>", id);
    return geofencing && regions_xml && strstr(regions_xml, tag);
}

int LocSrvGetEventMsg(int d, int *msgType, char *raw, int *rawSize, char *str, int *strSize, int *msgData)
{
    int rc = 508;
    usleep(PAUSE_USEC);
    pthread_mutex_lock(&lock);
    if (!dispatcher || d != dispatcher || shut_down)
        rc = 510;
    *msgData = 0;
    while (rc == 508 && cursor < feed_len) {
        Entry *e = &feed[cursor++];
        if (e->type == FIX && subscribed) {
            current = cursor - 1;
            *msgType = 1;
            *strSize = 0;
            rc = gpx(raw, rawSize, e, NULL);
        } else if ((e->type == ENTER || e->type == EXIT) && region_started(e->id)) {
            *msgType = e->type == ENTER ? 3 : 4;
            *strSize = snprintf(str, *strSize, "%s", e->id);
            if (current < 0)
                *rawSize = rc = 0;
            else
                rc = gpx(raw, rawSize, &feed[current], NULL);
        } else if (e->type == SHUTDOWN) {
            shut_down = 1;
            *msgType = 2;
            *rawSize = *strSize = 0;
            rc = 0;
        }
    }
    pthread_mutex_unlock(&lock);
    if (rc == 508)
        usleep(5 * PAUSE_USEC);
    return rc;
}

void LocSrvLogMsgForManaged(int s, int severity, const char *message)
{
    FILE *f;
    pthread_mutex_lock(&lock);
    if (s == session && log_file[0] && (f = fopen(log_file, "a"))) {
        fprintf(f, "%d %s\n", severity, message);
        fclose(f);
    }
    pthread_mutex_unlock(&lock);
}

int LocSrvStartGeoFencingForManaged(int s, const char *xml, int len, unsigned numRegions, unsigned delay)
{
    int rc = 0;
    pthread_mutex_lock(&lock);
    if (!session || s != session)
        rc = 6;
    else if (geofencing)
        rc = 514;
    else {
        regions_xml = malloc(len + 1);
        memcpy(regions_xml, xml, len);
        regions_xml[len] = 0;
        geofencing = 1;
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

int LocSrvStopGeoFencing(int s)
{
    pthread_mutex_lock(&lock);
    if (s == session) {
        geofencing = 0;
        free(regions_xml);
        regions_xml = NULL;
    }
    pthread_mutex_unlock(&lock);
    return 0;
}
