/* 替身：Windows 的 shell32 SHChangeNotify（Linux 没有文件关联通知，什么也不做）与
 * kernel32 GetPrivateProfileString（真实读取 INI 文件的 [section] key=value）。
 * Mono 按 ZBTools.dll.config 的 dllmap 把 shell32.dll、kernel32 指向本库 libzbnative.so。 */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

void SHChangeNotify(int eventId, unsigned int flags, void *item1, void *item2)
{
    (void)eventId; (void)flags; (void)item1; (void)item2;
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

static long copy_out(const char *value, char *out, int size)
{
    size_t n;
    if (size <= 0) return 0;
    n = strlen(value);
    if (n > (size_t)size - 1) n = (size_t)size - 1;
    memcpy(out, value, n);
    out[n] = '\0';
    return (long)n;
}

/* 找到 section 中的 key 时写出其值，否则写出 def；返回写出的字符数 */
long GetPrivateProfileString(const char *section, const char *key, const char *def, char *out, int size, const char *path)
{
    char line[4096], unix_path[4096], *c;
    int in_section = 0;
    FILE *f;
    /* Windows 路径的反斜杠换成斜杠 */
    snprintf(unix_path, sizeof unix_path, "%s", path);
    for (c = unix_path; *c; c++) if (*c == '\\') *c = '/';
    f = fopen(unix_path, "r");
    if (!def) def = "";
    if (!f) return copy_out(def, out, size);
    while (fgets(line, sizeof line, f)) {
        char *s = trim(line), *eq;
        if (*s == ';' || *s == '#' || *s == '\0') continue;
        if (*s == '[') {
            char *close = strchr(s, ']');
            if (close) *close = '\0';
            in_section = strcasecmp(trim(s + 1), section) == 0;
            continue;
        }
        if (!in_section || !(eq = strchr(s, '='))) continue;
        *eq = '\0';
        if (strcasecmp(trim(s), key) == 0) {
            long n = copy_out(trim(eq + 1), out, size);
            fclose(f);
            return n;
        }
    }
    fclose(f);
    return copy_out(def, out, size);
}
