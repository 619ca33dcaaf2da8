/* Stand-in for Windows' Kernel32, which can't be had here: its one call the launcher makes,
   SetEnvironmentVariableW, on this process's real environment. Loaded with LD_PRELOAD. */
#include <iconv.h>
#include <stdlib.h>
static char *utf8(char *s) {
  size_t in = 0, out; while (s[in] || s[in + 1]) in += 2;
  char *o = calloc(out = in * 2 + 1, 1), *p = o;
  iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
  if (iconv(cd, &s, &in, &p, &out) == (size_t)-1) free(o), o = 0;
  iconv_close(cd); return o;
}
int SetEnvironmentVariableW(char *name, char *value) {
  char *n = utf8(name), *v = value ? utf8(value) : 0;
  int ok = n && (value ? v && !setenv(n, v, 1) : !unsetenv(n));
  free(n); free(v); return ok;
}
