/* iotest: FlashBench's native benchmark helper. It creates, rewrites, reads and deletes the test
 * file with plain POSIX I/O. On a failure each function writes the system's error text into the
 * caller's buffer and returns; DoWork treats any text there as the end of the run. */
#define _POSIX_C_SOURCE 200809L
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define ERROR_TEXT_MAX 256

static void set_error(char *error)
{
    snprintf(error, ERROR_TEXT_MAX, "%s", strerror(errno));
}

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* Writes count blocks of size bytes from buffer, then fsyncs, so the data has reached the device. */
static int write_blocks(int fd, const char *buffer, int size, int count)
{
    for (int i = 0; i < count; i++) {
        for (ssize_t done = 0; done < size;) {
            ssize_t n = write(fd, buffer + done, size - done);
            if (n < 0)
                return -1;
            done += n;
        }
    }
    return fsync(fd);
}

static char *make_buffer(int size, char *error)
{
    char *buffer = malloc(size);
    if (buffer == NULL) {
        set_error(error);
        return NULL;
    }
    for (int i = 0; i < size; i++)
        buffer[i] = (char)(i * 31 + 7);
    return buffer;
}

void CreateTestFile(const char *path, int32_t file_size_mb, char *error)
{
    char *buffer = make_buffer(1048576, error);
    if (buffer == NULL)
        return;
    int fd = open(path, O_WRONLY | O_CREAT | O_TRUNC, 0644);
    if (fd < 0 || write_blocks(fd, buffer, 1048576, file_size_mb) != 0)
        set_error(error);
    if (fd >= 0 && close(fd) != 0)
        set_error(error);
    free(buffer);
}

double WriteBench(const char *path, int size, int count, char *error)
{
    char *buffer = make_buffer(size, error);
    if (buffer == NULL)
        return 0;
    double elapsed = 0;
    int fd = open(path, O_WRONLY);
    if (fd < 0) {
        set_error(error);
    } else {
        double start = now_seconds();
        if (write_blocks(fd, buffer, size, count) != 0)
            set_error(error);
        if (close(fd) != 0)
            set_error(error);
        elapsed = now_seconds() - start;
    }
    free(buffer);
    return elapsed;
}

double ReadBench(const char *path, int size, int count, char *error)
{
    char *buffer = make_buffer(size, error);
    if (buffer == NULL)
        return 0;
    double elapsed = 0;
    int fd = open(path, O_RDONLY);
    if (fd < 0) {
        set_error(error);
    } else {
        /* Drops the file's cached pages, so the reads come from the device. */
        posix_fadvise(fd, 0, 0, POSIX_FADV_DONTNEED);
        double start = now_seconds();
        for (int i = 0; i < count; i++) {
            ssize_t n = read(fd, buffer, size);
            if (n < 0) {
                set_error(error);
                break;
            }
            if (n == 0)
                break;
        }
        close(fd);
        elapsed = now_seconds() - start;
    }
    free(buffer);
    return elapsed;
}

void DeleteTestFile(const char *path, char *error)
{
    if (unlink(path) != 0)
        set_error(error);
}
