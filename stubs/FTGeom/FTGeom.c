/*
 * Stand-in for the native geometry library FTGeom32.dll / FTGeom64.dll that
 * src/FTLib/CircuitImportDxf.cs binds in CircuitImportGeom (init, update, poly; cdecl, ANSI
 * string). Built by build.sh as libFTGeom64.so and libFTGeom32.so, the names under which Mono
 * finds "FTGeom64.dll" and "FTGeom32.dll".
 *
 * - poly does the real work its binding names: it splits the simple polygon given as n points
 *   (values = x0, y0, x1, y1, ...) into triangles by ear clipping, writes them to output as
 *   three points a triangle (x, y pairs; room for n - 2 triangles = 6 * (n - 2) doubles) and
 *   returns how many it wrote; either orientation is accepted; fewer than three points or a
 *   polygon with no area gives 0.
 * - init and update are bound by CallInit/CallUpdate, which nothing in the sources calls: a plain
 *   stand-in, init answers 1 (ready) and update answers 0.
 */
#include <stdlib.h>
#include <math.h>

int init(const char *x)
{
    return 1;
}

double update(int a)
{
    return 0.0;
}

static double cross(const double *v, int a, int b, int c)
{
    return (v[2 * b] - v[2 * a]) * (v[2 * c + 1] - v[2 * a + 1])
         - (v[2 * b + 1] - v[2 * a + 1]) * (v[2 * c] - v[2 * a]);
}

/* Is point p inside (or on) triangle a, b, c of orientation sign s? */
static int inside(const double *v, int a, int b, int c, int p, double s)
{
    return s * cross(v, a, b, p) >= 0 && s * cross(v, b, c, p) >= 0 && s * cross(v, c, a, p) >= 0;
}

int poly(const double *values, int n, double *output)
{
    int *idx, count, i, written = 0, guard;
    double area = 0.0, s;

    if (values == NULL || output == NULL || n < 3)
        return 0;
    for (i = 0; i < n; i++) {
        int j = (i + 1) % n;
        area += values[2 * i] * values[2 * j + 1] - values[2 * j] * values[2 * i + 1];
    }
    if (fabs(area) < 1e-12)
        return 0;
    s = area > 0 ? 1.0 : -1.0;

    idx = (int *)malloc(sizeof(int) * n);
    if (idx == NULL)
        return 0;
    for (i = 0; i < n; i++)
        idx[i] = i;
    count = n;
    guard = 2 * n * n;
    i = 0;
    while (count > 3 && guard-- > 0) {
        int a = idx[(i + count - 1) % count], b = idx[i % count], c = idx[(i + 1) % count];
        int ear = s * cross(values, a, b, c) > 0, k;
        for (k = 0; ear && k < count; k++) {
            int p = idx[k];
            if (p != a && p != b && p != c && inside(values, a, b, c, p, s))
                ear = 0;
        }
        if (ear) {
            double *o = output + 6 * written;
            o[0] = values[2 * a]; o[1] = values[2 * a + 1];
            o[2] = values[2 * b]; o[3] = values[2 * b + 1];
            o[4] = values[2 * c]; o[5] = values[2 * c + 1];
            written++;
            for (k = i % count; k < count - 1; k++)
                idx[k] = idx[k + 1];
            count--;
        } else {
            i++;
        }
    }
    if (count == 3) {
        double *o = output + 6 * written;
        for (i = 0; i < 3; i++) {
            o[2 * i] = values[2 * idx[i]];
            o[2 * i + 1] = values[2 * idx[i] + 1];
        }
        written++;
    }
    free(idx);
    return written;
}
