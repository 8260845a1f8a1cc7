/* Stand-in for the maker's native video player library (l8_video_player), which
 * L8VideoPlayer/External.cs calls. Built as l8_video_player.dll.so, the first name .NET
 * tries on Linux for DllImport("l8_video_player.dll").
 * The archives are the regular files of the opened folder in name order: index, name, last
 * modification time (Unix seconds) and size. Its frame format is its own: a file's bytes read as
 * RGB24 frames of 4x2 pixels (24 bytes), the last one padded with zeros. Play sends the frames
 * from a thread of its own at the given fps, then waits at the end; seek moves the next frame to
 * send: from the first (BEGIN), back from the last (END) or from the next (OFFSET). The frame
 * callback runs under the player's lock, so none comes once pause, seek or stop has returned.
 * Calls return 0 (LN_OK) or -1; pause, resume, seek and set fps fail when nothing plays. */
#define _DEFAULT_SOURCE
#include <dirent.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

enum { OK = 0, ERR = -1, W = 4, H = 2, FRAME = W * H * 3 };
enum { BEGIN, END, OFFSET };

typedef struct { int32_t index; char name[32]; int64_t created_time; uint32_t size; } archive_t;
typedef void (*frame_clbk_t)(int status, int frame_idx, const uint8_t *frame, int width, int height);

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static pthread_t thread;
static char dir[4096];
static struct dirent **list;
static int count = -1, cursor; /* count < 0: not open */
static frame_clbk_t clbk;
static uint8_t *data;
static long len;
static int frames, pos, fps, playing, paused;

static int regular(const struct dirent *e) { return e->d_type == DT_REG; }

static void *run(void *arg)
{
    pthread_mutex_lock(&mu);
    while (playing) {
        if (paused || pos >= frames) {
            pthread_cond_wait(&cv, &mu);
            continue;
        }
        uint8_t f[FRAME] = {0};
        long at = (long)pos * FRAME;
        memcpy(f, data + at, len - at < FRAME ? len - at : FRAME);
        clbk(OK, pos++, f, W, H);
        struct timespec t;
        clock_gettime(CLOCK_REALTIME, &t);
        t.tv_nsec += 1000000000L / fps;
        if (t.tv_nsec >= 1000000000L) {
            t.tv_sec++;
            t.tv_nsec -= 1000000000L;
        }
        pthread_cond_timedwait(&cv, &mu, &t);
    }
    pthread_mutex_unlock(&mu);
    return arg;
}

int l8_video_player_stop(void)
{
    pthread_mutex_lock(&mu);
    int was = playing;
    playing = 0;
    pthread_cond_signal(&cv);
    pthread_mutex_unlock(&mu);
    if (was) {
        pthread_join(thread, NULL);
        free(data);
    }
    return OK;
}

static int start(const char *name, int rate, int *n)
{
    char path[4400];
    FILE *f;
    snprintf(path, sizeof path, "%s/%s", dir, name);
    if (count < 0 || rate <= 0 || !(f = fopen(path, "rb")))
        return ERR;
    l8_video_player_stop();
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    rewind(f);
    data = malloc(len + 1);
    len = fread(data, 1, len, f);
    fclose(f);
    *n = frames = (len + FRAME - 1) / FRAME;
    pos = paused = 0;
    fps = rate;
    playing = 1;
    pthread_create(&thread, NULL, run, NULL);
    return OK;
}

int l8_video_player_play(int arch_index, int rate, int *n)
{
    return arch_index >= 0 && arch_index < count ? start(list[arch_index]->d_name, rate, n) : ERR;
}

int l8_video_player_play_file_name(const char *file_name, int rate, int *n)
{
    return start(file_name, rate, n);
}

static int set(int *field, int value)
{
    pthread_mutex_lock(&mu);
    int ret = playing ? OK : ERR;
    if (playing) {
        *field = value;
        pthread_cond_signal(&cv);
    }
    pthread_mutex_unlock(&mu);
    return ret;
}

int l8_video_player_pause(void) { return set(&paused, 1); }

int l8_video_player_resume(void) { return set(&paused, 0); }

int l8_video_player_set_fps(int rate) { return rate > 0 ? set(&fps, rate) : ERR; }

int l8_video_player_seek(int type, int offset)
{
    pthread_mutex_lock(&mu);
    int to = type == BEGIN ? offset : type == END ? frames - 1 - offset : type == OFFSET ? pos + offset : -1;
    int ret = playing && to >= 0 && to < frames ? OK : ERR;
    if (ret == OK) {
        pos = to;
        pthread_cond_signal(&cv);
    }
    pthread_mutex_unlock(&mu);
    return ret;
}

int l8_video_player_close(void)
{
    l8_video_player_stop();
    while (count > 0)
        free(list[--count]);
    free(list);
    list = NULL;
    count = -1;
    return OK;
}

int l8_video_player_open(const char *dirpath, frame_clbk_t frame_clbk)
{
    l8_video_player_close();
    count = scandir(dirpath, &list, regular, alphasort);
    if (count < 0)
        return ERR;
    snprintf(dir, sizeof dir, "%s", dirpath);
    clbk = frame_clbk;
    return OK;
}

static int archive(archive_t *a)
{
    char path[4400];
    struct stat st;
    if (cursor >= count)
        return ERR;
    snprintf(path, sizeof path, "%s/%s", dir, list[cursor]->d_name);
    if (stat(path, &st))
        return ERR;
    a->index = cursor;
    snprintf(a->name, sizeof a->name, "%s", list[cursor]->d_name);
    a->created_time = st.st_mtime;
    a->size = (uint32_t)st.st_size;
    cursor++;
    return OK;
}

int l8_video_player_get_archive_first(archive_t *a)
{
    cursor = 0;
    return archive(a);
}

int l8_video_player_get_archive_next(archive_t *a) { return archive(a); }

void l8_trace_init(void) {}
