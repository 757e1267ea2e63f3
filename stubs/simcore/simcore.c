/*
 * Stand-in for the native simulation core simcore32.dll / simcore64.dll (a Modelica compiler and
 * solver) that src/Simcore/CppInterface.cs binds. It exports every entry point CppInterface
 * imports, with the same signatures (cdecl, ANSI strings), and is built with gcc for this
 * machine by build.sh as libsimcore64.so and libsimcore32.so, the names Mono finds for
 * "simcore64.dll" and "simcore32.dll".
 *
 * What it does (no Modelica compiler, no solver):
 * - checkSimcoreDll answers 1.
 * - Workspaces, their Modelica paths and loaded classes, instances, watched variables, options and
 *   runs are kept per id (ids > 0). loadFile reads Modelica text only far enough to find the names
 *   of the classes it declares ("package P ... model M ... end M; end P;" gives P and P.M);
 *   instantiateModel accepts a loaded class name.
 * - initOutput takes the run's variables from varMap (one name a line, or a file of such lines) or,
 *   when that is empty, from the watched variables (setVarsToWatch, "a|b|c"); a variable's id is
 *   its position in that list, all of them are reals (intOffset = their count). It hands out
 *   buffers of maxNumOfStoredResults rows: infoArray holds the time of each row, realArray the
 *   variables' values of each row.
 * - readResults, while the run is started, advances time from the start time by the output
 *   interval up to tEnd, at most maxNumOfOutputs rows a call, and reports the values last set by
 *   changeValues (start values 0); eventOccurred is 1 when a changed value is first reported.
 *   Called with numOfOutputs > 0 (rows not yet released) it hands out the same rows again.
 *   tIn and timeout are not used: the results are there at once.
 * - start/pause/stop change the run's state; getErrorString tells what was last refused.
 * - Everything else answers as a plain stand-in in the form its caller checks: the motor
 *   calculators return -1 (no solver), the plotters and oscilloscopes are kept but hold no points,
 *   the GRAFCET parsers check names and brackets, the XML reader finds elements and attributes by
 *   name in the file's text.
 */
#include <ctype.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_WORKSPACES 64
#define MAX_INSTANCES 256
#define MAX_XMLS 64
#define MAX_DEVICES 64

enum RunState { IDLE, RUNNING, PAUSED, STOPPED, FINISHED };

typedef struct {
    int used;
    char error[1024];
    char **classes;
    int numClasses;
    char **paths;
    int numPaths;
    char libraryVersion[64];
} Workspace;

typedef struct {
    int used;
    int workspaceId;
    char *classname;
    char *varsToWatch;
    int haveOptions;
    int method;
    double relTol, absTol, hmax, outputInterval, tEnd;
    double tStart, time;
    long steps;
    int state;
    int numVars;
    char **names;
    double *values;
    int changed;
    int maxStored, maxOutputs, rowsOut;
    double *info;
    double *reals;
    int *ints;
    double *history;
    int historyRows, historyCapacity;
    int plotters[MAX_DEVICES], numPlotters;
    int oscilloscopes[MAX_DEVICES], numOscilloscopes;
    int instruments[MAX_DEVICES], instrumentVariable[MAX_DEVICES], numInstruments;
} Instance;

typedef struct {
    int used;
    char *text;
    char *result;
} XmlDocument;

static Workspace workspaces[MAX_WORKSPACES];
static Instance instances[MAX_INSTANCES];
static XmlDocument xmls[MAX_XMLS];
static char globalError[1024];
static char parsedVariables[4096];

static const char *DLL_GUID = "{5D0C7E2A-3B1F-4C8E-9A61-0F2B7C4D9E13}";

/* ---------------------------------------------------------------- helpers */

static char *copyString(const char *s)
{
    size_t n = strlen(s) + 1;
    char *c = malloc(n);
    memcpy(c, s, n);
    return c;
}

static char *readTextFile(const char *filename)
{
    FILE *f = fopen(filename, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *text = malloc(size + 1);
    size_t got = fread(text, 1, size, f);
    text[got] = 0;
    fclose(f);
    return text;
}

static void setError(char *buffer, const char *format, va_list args)
{
    vsnprintf(buffer, 1024, format, args);
}

static void globalFail(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    setError(globalError, format, args);
    va_end(args);
}

static Workspace *workspace(int id)
{
    if (id <= 0 || id > MAX_WORKSPACES || !workspaces[id - 1].used) {
        globalFail("workspace %d does not exist", id);
        return NULL;
    }
    return &workspaces[id - 1];
}

static Instance *instance(int id)
{
    if (id <= 0 || id > MAX_INSTANCES || !instances[id - 1].used) {
        globalFail("instance %d does not exist", id);
        return NULL;
    }
    return &instances[id - 1];
}

/* Refusal of a workspace call: the text is kept for getErrorString. Returns -1. */
static int workspaceFail(Workspace *w, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    setError(w->error, format, args);
    va_end(args);
    return -1;
}

/* Refusal of an instance call: kept in the error text of the instance's workspace. */
static int instanceFail(Instance *in, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    Workspace *w = in->workspaceId > 0 && workspaces[in->workspaceId - 1].used ? &workspaces[in->workspaceId - 1] : NULL;
    setError(w ? w->error : globalError, format, args);
    va_end(args);
    return -1;
}

static int findClass(Workspace *w, const char *name)
{
    for (int i = 0; i < w->numClasses; i++)
        if (strcmp(w->classes[i], name) == 0)
            return i;
    return -1;
}

static void addClass(Workspace *w, const char *name)
{
    if (findClass(w, name) >= 0)
        return;
    w->classes = realloc(w->classes, sizeof(char *) * (w->numClasses + 1));
    w->classes[w->numClasses++] = copyString(name);
}

/* Splits text at any of the separators into trimmed, non-empty names. */
static int splitNames(const char *text, const char *separators, char ***names)
{
    int count = 0;
    *names = NULL;
    if (!text)
        return 0;
    const char *p = text;
    while (*p) {
        size_t len = strcspn(p, separators);
        const char *start = p, *end = p + len;
        while (start < end && isspace((unsigned char)*start)) start++;
        while (end > start && isspace((unsigned char)end[-1])) end--;
        if (end > start) {
            *names = realloc(*names, sizeof(char *) * (count + 1));
            char *name = malloc(end - start + 1);
            memcpy(name, start, end - start);
            name[end - start] = 0;
            (*names)[count++] = name;
        }
        p += len;
        if (*p) p++;
    }
    return count;
}

static void freeNames(char **names, int count)
{
    for (int i = 0; i < count; i++)
        free(names[i]);
    free(names);
}

static void freeOutput(Instance *in)
{
    freeNames(in->names, in->numVars);
    free(in->values);
    free(in->info);
    free(in->reals);
    free(in->ints);
    free(in->history);
    in->names = NULL;
    in->values = in->info = in->reals = in->history = NULL;
    in->ints = NULL;
    in->numVars = in->rowsOut = in->historyRows = in->historyCapacity = 0;
}

/* ---------------------------------------------------------------- check and XML */

int checkSimcoreDll(void)
{
    return 1;
}

int test(const int i)
{
    return i;
}

int loadXmlFile(const char *xmlfile)
{
    char *text = xmlfile ? readTextFile(xmlfile) : NULL;
    if (!text) {
        globalFail("cannot read XML file '%s'", xmlfile ? xmlfile : "");
        return -1;
    }
    for (int i = 0; i < MAX_XMLS; i++) {
        if (!xmls[i].used) {
            xmls[i].used = 1;
            xmls[i].text = text;
            xmls[i].result = NULL;
            return i + 1;
        }
    }
    free(text);
    globalFail("too many XML files loaded");
    return -1;
}

/* Start of the elementNo-th (0-based) element named elementname, just after its name. */
static const char *findElement(const char *text, const char *elementname, int elementNo)
{
    size_t len = strlen(elementname);
    const char *p = text;
    while ((p = strchr(p, '<')) != NULL) {
        p++;
        if (strncmp(p, elementname, len) == 0 && (p[len] == '>' || p[len] == '/' || isspace((unsigned char)p[len]))) {
            if (elementNo-- == 0)
                return p + len;
        }
    }
    return NULL;
}

static XmlDocument *xmlDocument(int xmlID)
{
    if (xmlID <= 0 || xmlID > MAX_XMLS || !xmls[xmlID - 1].used)
        return NULL;
    return &xmls[xmlID - 1];
}

static const char *keepResult(XmlDocument *doc, const char *start, size_t len)
{
    free(doc->result);
    doc->result = malloc(len + 1);
    memcpy(doc->result, start, len);
    doc->result[len] = 0;
    return doc->result;
}

const char *getElementValue(const int xmlID, const char *elementname, const int elementNo)
{
    XmlDocument *doc = xmlDocument(xmlID);
    if (!doc || !elementname)
        return NULL;
    const char *p = findElement(doc->text, elementname, elementNo);
    if (!p)
        return NULL;
    const char *close = strchr(p, '>');
    if (!close)
        return NULL;
    if (close[-1] == '/')
        return keepResult(doc, close, 0);
    const char *end = strchr(close + 1, '<');
    return end ? keepResult(doc, close + 1, end - close - 1) : NULL;
}

const char *getAttributeValue(const int xmlID, const char *elementname, const int elementNo, const char *attributename)
{
    XmlDocument *doc = xmlDocument(xmlID);
    if (!doc || !elementname || !attributename)
        return NULL;
    const char *p = findElement(doc->text, elementname, elementNo);
    if (!p)
        return NULL;
    const char *close = strchr(p, '>');
    size_t len = strlen(attributename);
    while (p && close && p < close) {
        while (p < close && isspace((unsigned char)*p)) p++;
        const char *name = p;
        while (p < close && *p != '=' && !isspace((unsigned char)*p)) p++;
        const char *nameEnd = p;
        while (p < close && isspace((unsigned char)*p)) p++;
        if (p >= close || *p != '=')
            return NULL;
        p++;
        while (p < close && isspace((unsigned char)*p)) p++;
        char quote = *p;
        if (quote != '"' && quote != '\'')
            return NULL;
        const char *value = p + 1;
        const char *valueEnd = strchr(value, quote);
        if (!valueEnd)
            return NULL;
        if ((size_t)(nameEnd - name) == len && strncmp(name, attributename, len) == 0)
            return keepResult(doc, value, valueEnd - value);
        p = valueEnd + 1;
        close = strchr(p, '>');
    }
    return NULL;
}

int deleteXml(const int xmlID)
{
    XmlDocument *doc = xmlDocument(xmlID);
    if (!doc)
        return 0;
    free(doc->text);
    free(doc->result);
    memset(doc, 0, sizeof(*doc));
    return 1;
}

/* ---------------------------------------------------------------- workspaces and classes */

int createNewWorkspace(void)
{
    for (int i = 0; i < MAX_WORKSPACES; i++) {
        if (!workspaces[i].used) {
            memset(&workspaces[i], 0, sizeof(Workspace));
            workspaces[i].used = 1;
            return i + 1;
        }
    }
    globalFail("too many workspaces");
    return -1;
}

int addModelicaPath(const int wspaceID, const char *path)
{
    Workspace *w = workspace(wspaceID);
    if (!w)
        return -1;
    if (!path || !*path)
        return workspaceFail(w, "empty Modelica path");
    w->paths = realloc(w->paths, sizeof(char *) * (w->numPaths + 1));
    w->paths[w->numPaths++] = copyString(path);
    return 0;
}

int setModelicaDefaultLibraryVersion(int wspaceID, const char *version)
{
    Workspace *w = workspace(wspaceID);
    if (!w)
        return -1;
    snprintf(w->libraryVersion, sizeof(w->libraryVersion), "%s", version ? version : "");
    return 0;
}

const char *getErrorString(const int wspaceID)
{
    if (wspaceID > 0 && wspaceID <= MAX_WORKSPACES && workspaces[wspaceID - 1].used)
        return workspaces[wspaceID - 1].error;
    return globalError;
}

int deleteInstance(const int instanceID);

int deleteWorkspace(const int wspaceID)
{
    Workspace *w = workspace(wspaceID);
    if (!w)
        return -1;
    for (int i = 0; i < MAX_INSTANCES; i++)
        if (instances[i].used && instances[i].workspaceId == wspaceID)
            deleteInstance(i + 1);
    freeNames(w->classes, w->numClasses);
    freeNames(w->paths, w->numPaths);
    memset(w, 0, sizeof(Workspace));
    return 0;
}

const char *getMoPrecompiledDllGuid(const int wspaceID)
{
    return workspace(wspaceID) ? DLL_GUID : NULL;
}

const char *getDllPrecompiledDllGuid(void)
{
    return DLL_GUID;
}

static int isClassKeyword(const char *word)
{
    static const char *keywords[] = { "package", "model", "class", "block", "connector", "record", "function", "type", NULL };
    for (int i = 0; keywords[i]; i++)
        if (strcmp(word, keywords[i]) == 0)
            return 1;
    return 0;
}

/* Reads the next identifier (letters, digits, '_'), skipping comments and strings; NULL at the end. */
static const char *nextWord(const char *p, char *word, size_t size)
{
    while (*p) {
        if (p[0] == '/' && p[1] == '/') {
            while (*p && *p != '\n') p++;
        } else if (p[0] == '/' && p[1] == '*') {
            const char *end = strstr(p + 2, "*/");
            p = end ? end + 2 : p + strlen(p);
        } else if (*p == '"') {
            p++;
            while (*p && *p != '"') p += (*p == '\\' && p[1]) ? 2 : 1;
            if (*p) p++;
        } else if (isalpha((unsigned char)*p) || *p == '_') {
            size_t n = 0;
            while (isalnum((unsigned char)*p) || *p == '_') {
                if (n + 1 < size) word[n++] = *p;
                p++;
            }
            word[n] = 0;
            return p;
        } else {
            p++;
        }
    }
    return NULL;
}

/* Finds the classes a Modelica text declares, with their enclosing packages' names in front. */
static int loadClasses(Workspace *w, const char *text)
{
    char word[256], name[256], qualified[4096];
    char *stack[64];
    int depth = 0, found = 0;
    const char *p = text;
    while ((p = nextWord(p, word, sizeof(word))) != NULL) {
        if (strcmp(word, "end") == 0) {
            const char *q = nextWord(p, name, sizeof(name));
            if (!q)
                break;
            const char *semicolon = q;
            while (isspace((unsigned char)*semicolon)) semicolon++;
            if (*semicolon == ';' && depth > 0 && strcmp(name, stack[depth - 1]) == 0) {
                free(stack[--depth]);
                p = q;
            }
        } else if (isClassKeyword(word)) {
            const char *q = nextWord(p, name, sizeof(name));
            if (!q)
                break;
            qualified[0] = 0;
            for (int i = 0; i < depth; i++) {
                strncat(qualified, stack[i], sizeof(qualified) - strlen(qualified) - 2);
                strcat(qualified, ".");
            }
            strncat(qualified, name, sizeof(qualified) - strlen(qualified) - 1);
            const char *after = q;
            while (isspace((unsigned char)*after)) after++;
            addClass(w, qualified);
            found++;
            if (*after != '=' && depth < 64)   /* "type T = Real" and the like have no end */
                stack[depth++] = copyString(name);
            p = q;
        }
    }
    int open = depth;
    while (depth > 0)
        free(stack[--depth]);
    if (open > 0)
        return workspaceFail(w, "class definition is not closed (missing 'end ...;')");
    if (found == 0)
        return workspaceFail(w, "no class definition found");
    return 0;
}

int loadFile(const int wspaceID, const char *stringOrFilename, int isFilename)
{
    Workspace *w = workspace(wspaceID);
    if (!w)
        return -1;
    if (!stringOrFilename)
        return workspaceFail(w, "nothing to load");
    if (!isFilename)
        return loadClasses(w, stringOrFilename);
    char *text = readTextFile(stringOrFilename);
    if (!text)
        return workspaceFail(w, "cannot read file '%s'", stringOrFilename);
    int ret = loadClasses(w, text);
    free(text);
    return ret;
}

int deleteClass(const int wspaceID, const char *classname)
{
    Workspace *w = workspace(wspaceID);
    if (!w)
        return -1;
    int i = classname ? findClass(w, classname) : -1;
    if (i < 0)
        return workspaceFail(w, "class '%s' is not loaded", classname ? classname : "");
    free(w->classes[i]);
    memmove(&w->classes[i], &w->classes[i + 1], sizeof(char *) * (w->numClasses - i - 1));
    w->numClasses--;
    return 0;
}

int instantiateModel(const int wspaceID, const char *classname)
{
    Workspace *w = workspace(wspaceID);
    if (!w)
        return -1;
    if (!classname || findClass(w, classname) < 0)
        return workspaceFail(w, "class '%s' is not loaded", classname ? classname : "");
    for (int i = 0; i < MAX_INSTANCES; i++) {
        if (!instances[i].used) {
            memset(&instances[i], 0, sizeof(Instance));
            instances[i].used = 1;
            instances[i].workspaceId = wspaceID;
            instances[i].classname = copyString(classname);
            return i + 1;
        }
    }
    return workspaceFail(w, "too many instances");
}

int createAlgorithmCppHeaderFile(const int wspaceID, const char *headerFilename)
{
    Workspace *w = workspace(wspaceID);
    if (!w)
        return -1;
    FILE *f = headerFilename ? fopen(headerFilename, "w") : NULL;
    if (!f)
        return workspaceFail(w, "cannot write '%s'", headerFilename ? headerFilename : "");
    fprintf(f, "/* classes of workspace %d (simcore stand-in: no variables or functions) */\n", wspaceID);
    for (int i = 0; i < w->numClasses; i++)
        fprintf(f, "/* class %s */\n", w->classes[i]);
    fclose(f);
    return 0;
}

/* ---------------------------------------------------------------- instances and runs */

int deleteInstance(const int instanceID)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    freeOutput(in);
    free(in->classname);
    free(in->varsToWatch);
    memset(in, 0, sizeof(Instance));
    return 0;
}

int setVarsToWatch(const int instanceID, const char *varsToWatch)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    free(in->varsToWatch);
    in->varsToWatch = copyString(varsToWatch ? varsToWatch : "");
    return 0;
}

int createVarMapFile(const int instanceID, const char *filename)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    FILE *f = filename ? fopen(filename, "w") : NULL;
    if (!f)
        return instanceFail(in, "cannot write '%s'", filename ? filename : "");
    char **names = in->names;
    int count = in->numVars;
    if (!in->names)
        count = splitNames(in->varsToWatch, "|", &names);
    for (int i = 0; i < count; i++)
        fprintf(f, "%s\n", names[i]);
    if (names != in->names)
        freeNames(names, count);
    fclose(f);
    return 0;
}

int setSimOptions(const int instanceID, const int method, const double relTol, const double absTol, const double hmax, const double outputInterval, const double tEnd)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    if (method < 0 || method > 13)
        return instanceFail(in, "unknown integrator method %d", method);
    if (!(outputInterval > 0))
        return instanceFail(in, "output interval must be greater than 0");
    in->haveOptions = 1;
    in->method = method;
    in->relTol = relTol;
    in->absTol = absTol;
    in->hmax = hmax;
    in->outputInterval = outputInterval;
    in->tEnd = tEnd;
    return 0;
}

int setSimStartTime(const int instanceID, const double tStart)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    if (in->state == RUNNING || in->state == PAUSED)
        return instanceFail(in, "the start time cannot change while the simulation runs");
    in->tStart = tStart;
    in->time = tStart;
    return 0;
}

int initOutput(const int instanceID, const int maxNumOfStoredResults, const int maxNumOfOutputs, const char *varMap, const int isFilename,
               int *intOffset, double **infoArray, int *infoArraySize, double **realArray, int *realArraySize, int **intArray, int *intArraySize)
{
    *intOffset = *infoArraySize = *realArraySize = *intArraySize = 0;
    *infoArray = *realArray = NULL;
    *intArray = NULL;
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    if (maxNumOfStoredResults <= 0 || maxNumOfOutputs <= 0)
        return instanceFail(in, "the numbers of stored results and outputs must be greater than 0");
    if (in->state == RUNNING || in->state == PAUSED)
        return instanceFail(in, "the output cannot change while the simulation runs");
    char *text = NULL;
    if (varMap && isFilename) {
        text = readTextFile(varMap);
        if (!text)
            return instanceFail(in, "cannot read variable map '%s'", varMap);
    }
    freeOutput(in);
    in->numVars = splitNames(text ? text : varMap, "\r\n", &in->names);
    free(text);
    if (in->numVars == 0)
        in->numVars = splitNames(in->varsToWatch, "|", &in->names);
    in->values = calloc(in->numVars + 1, sizeof(double));
    in->maxStored = maxNumOfStoredResults;
    in->maxOutputs = maxNumOfOutputs;
    in->info = calloc(maxNumOfStoredResults, sizeof(double));
    in->reals = calloc((size_t)maxNumOfStoredResults * in->numVars + 1, sizeof(double));
    in->ints = calloc(1, sizeof(int));
    in->state = IDLE;
    *intOffset = in->numVars;
    *infoArray = in->info;
    *infoArraySize = maxNumOfStoredResults;
    *realArray = in->reals;
    *realArraySize = maxNumOfStoredResults * in->numVars;
    *intArray = in->ints;
    return 0;
}

static void addHistoryRow(Instance *in)
{
    int width = in->numVars + 1;
    if (in->historyRows == in->historyCapacity) {
        in->historyCapacity = in->historyCapacity ? in->historyCapacity * 2 : 64;
        in->history = realloc(in->history, sizeof(double) * width * in->historyCapacity);
    }
    double *row = in->history + (size_t)width * in->historyRows++;
    row[0] = in->time;
    memcpy(row + 1, in->values, sizeof(double) * in->numVars);
}

int readResults(const int instanceID, const double tIn, const double timeout, int *numOfOutputs, double *tOut, int *eventOccurred)
{
    *eventOccurred = 0;
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    *tOut = in->time;
    if (!in->info)
        return instanceFail(in, "initOutput was not called");
    if (*numOfOutputs > 0 && in->rowsOut > 0) {
        /* The rows handed out last time were not released yet: hand them out again. */
        *numOfOutputs = in->rowsOut;
        return 0;
    }
    in->rowsOut = 0;
    int limit = in->maxOutputs < in->maxStored ? in->maxOutputs : in->maxStored;
    double eps = in->outputInterval * 1e-9;
    while (in->state == RUNNING && in->rowsOut < limit) {
        if (in->time >= in->tEnd - eps) {
            in->state = FINISHED;
            break;
        }
        in->steps++;
        in->time = in->tStart + in->steps * in->outputInterval;
        if (in->time > in->tEnd - eps)
            in->time = in->tEnd;
        in->info[in->rowsOut] = in->time;
        memcpy(in->reals + (size_t)in->rowsOut * in->numVars, in->values, sizeof(double) * in->numVars);
        addHistoryRow(in);
        in->rowsOut++;
    }
    if (in->state == RUNNING && in->time >= in->tEnd - eps)
        in->state = FINISHED;
    if (in->rowsOut > 0 && in->changed) {
        *eventOccurred = 1;
        in->changed = 0;
    }
    *numOfOutputs = in->rowsOut;
    *tOut = in->time;
    return 0;
}

int writeResultsAfterSimulationEnd(const int instanceID, const char *filename, const double maxLogTime)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    if (in->state != FINISHED && in->state != STOPPED)
        return instanceFail(in, "the simulation has not ended");
    FILE *f = filename ? fopen(filename, "w") : NULL;
    if (!f)
        return instanceFail(in, "cannot write '%s'", filename ? filename : "");
    fprintf(f, "time");
    for (int i = 0; i < in->numVars; i++)
        fprintf(f, ";%s", in->names[i]);
    fprintf(f, "\n");
    for (int r = 0; r < in->historyRows; r++) {
        double *row = in->history + (size_t)(in->numVars + 1) * r;
        if (maxLogTime > 0 && row[0] > maxLogTime)
            break;
        for (int i = 0; i <= in->numVars; i++)
            fprintf(f, i ? ";%.17g" : "%.17g", row[i]);
        fprintf(f, "\n");
    }
    fclose(f);
    return 0;
}

int startSimulation(const int instanceID)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    if (!in->haveOptions)
        return instanceFail(in, "setSimOptions was not called");
    if (!in->info)
        return instanceFail(in, "initOutput was not called");
    if (in->state == RUNNING)
        return 0;
    if (in->state != PAUSED) {
        in->time = in->tStart;
        in->steps = 0;
        in->historyRows = 0;
        in->rowsOut = 0;
    }
    in->state = RUNNING;
    return 0;
}

int stopSimulation(const int instanceID)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    if (in->state == RUNNING || in->state == PAUSED)
        in->state = STOPPED;
    return 0;
}

int pauseSimulation(const int instanceID)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    if (in->state != RUNNING)
        return instanceFail(in, "the simulation is not running");
    in->state = PAUSED;
    return 0;
}

int changeValues(const int instanceID, double *time, const int *realIds, const double *realValues, const int numOfReals, const int *intIds, const int *intValues, const int numOfInts)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    if (!in->info)
        return instanceFail(in, "initOutput was not called");
    for (int i = 0; i < numOfReals; i++)
        if (realIds[i] < 0 || realIds[i] >= in->numVars)
            return instanceFail(in, "no real variable with id %d", realIds[i]);
    if (numOfInts > 0)
        return instanceFail(in, "no integer variable with id %d", intIds[0]);
    for (int i = 0; i < numOfReals; i++)
        in->values[realIds[i]] = realValues[i];
    if (numOfReals > 0)
        in->changed = 1;
    return 0;
}

int getSystemState(const int instanceID, double **systemStateArray)
{
    *systemStateArray = NULL;
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    *systemStateArray = in->values;
    return in->numVars;
}

int setSystemState(const int instanceID, const double *systemStateArray)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    if (!in->values || !systemStateArray)
        return instanceFail(in, "no system state to set");
    memcpy(in->values, systemStateArray, sizeof(double) * in->numVars);
    in->changed = 1;
    return 0;
}

void *getMoFnHandle(const char *moFnName)
{
    globalFail("no Modelica function '%s' (simcore stand-in)", moFnName ? moFnName : "");
    return NULL;
}

/* ---------------------------------------------------------------- instruments, plotters, oscilloscopes */

static int findDevice(const int *ids, int count, int id)
{
    for (int i = 0; i < count; i++)
        if (ids[i] == id)
            return i;
    return -1;
}

static int addDevice(int *ids, int *count, int id)
{
    int i = findDevice(ids, *count, id);
    if (i >= 0)
        return i;
    if (*count >= MAX_DEVICES)
        return -1;
    ids[*count] = id;
    return (*count)++;
}

static int isVariable(Instance *in, int id)
{
    return id >= 0 && id < in->numVars;
}

int initMeasuringInstrument(const int instanceID, const int instrumentId, const int measuringType, const double timeInterval, const int pot1, const int flow1, const int pot2, const int flow2, const int pot3, const int flow3)
{
    Instance *in = instance(instanceID);
    if (!in)
        return -1;
    int i = addDevice(in->instruments, &in->numInstruments, instrumentId);
    if (i < 0)
        return instanceFail(in, "too many measuring instruments");
    in->instrumentVariable[i] = isVariable(in, pot1) ? pot1 : flow1;
    return 0;
}

double getMeasuringInstrumentValue(const int instanceID, const int instrumentId, int *failed)
{
    *failed = 1;
    Instance *in = instance(instanceID);
    if (!in)
        return -1.0;
    int i = findDevice(in->instruments, in->numInstruments, instrumentId);
    if (i < 0 || !isVariable(in, in->instrumentVariable[i]))
        return -1.0;
    *failed = 0;
    return in->values[in->instrumentVariable[i]];
}

int initPlotter(const int instanceID, const int variableId, const int plotterId, const int maxNumOfPoints, const double widthCanvas, const double heightCanvas, const double scaleFactor, const int viewportType, const double x1_viewport, const double x2_viewport, const int autoscaleHeight, const double y1_viewport, const double y2_viewport, const double eps, const double y_scale, const double y_offset, const double epsCanvas, const double minDeltaCanvas)
{
    Instance *in = instance(instanceID);
    if (!in || addDevice(in->plotters, &in->numPlotters, plotterId) < 0)
        return -2;
    return isVariable(in, variableId) ? 0 : 1;
}

int initOscilloscope(const int instanceID, const int oscilloscopeId, const int maxNumOfPoints, const double widthCanvas, const double heightCanvas, const double x_max, const double x_offset, const double scaleFactor, const double eps, const double epsCanvas, const double minDeltaCanvas, const int trigger_channel, const int trigger_type, const double trigger_level, const int variableId1, const double y_amp1, const double y_offset1, const int variableId2, const double y_amp2, const double y_offset2, const int variableId3, const double y_amp3, const double y_offset3, const int variableId4, const double y_amp4, const double y_offset4, const int optionsBitArray)
{
    Instance *in = instance(instanceID);
    if (!in || addDevice(in->oscilloscopes, &in->numOscilloscopes, oscilloscopeId) < 0)
        return -2;
    int any = isVariable(in, variableId1) || isVariable(in, variableId2) || isVariable(in, variableId3) || isVariable(in, variableId4);
    return any ? 0 : 1;
}

static int knownPlotter(int instanceID, int plotterId)
{
    Instance *in = instance(instanceID);
    return in && findDevice(in->plotters, in->numPlotters, plotterId) >= 0 ? 0 : -2;
}

int setPlotterViewport(const int instanceID, const int plotterId, const double widthCanvas, const double heightCanvas, const double scaleFactor, const double x1, const double y1, const double x2, const double y2, const int viewportType, const int autoscaleHeight)
{
    return knownPlotter(instanceID, plotterId);
}

int resizePlotter(const int instanceID, const int plotterId, const double widthCanvas, const double heightCanvas)
{
    return knownPlotter(instanceID, plotterId);
}

int setOscilloscopeOptions(const int instanceID, const int oscilloscopeId, const double widthCanvas, const double heightCanvas, const double x_max, const double x_offset, const double scaleFactor, const int trigger_channel, const int trigger_type, const double trigger_level, const double y_amp1, const double y_offset1, const double y_amp2, const double y_offset2, const double y_amp3, const double y_offset3, const double y_amp4, const double y_offset4, const int optionsBitArray)
{
    Instance *in = instance(instanceID);
    return in && findDevice(in->oscilloscopes, in->numOscilloscopes, oscilloscopeId) >= 0 ? 0 : -2;
}

int setPlotterScaleFactor(const int instanceID, const int numOfPlotters, const int *plotterIds, const double scaleFactor)
{
    for (int i = 0; i < numOfPlotters; i++)
        if (knownPlotter(instanceID, plotterIds[i]) < 0)
            return -2;
    return instance(instanceID) ? 0 : -2;
}

/* The stand-in draws nothing: known plotters and oscilloscopes hold no points. */
int getPlotterPoints(const int instanceID, int *numOfPlotters, const int *plotterIds, int *pointsArraySize, double **pointsArray, double **boxesArray)
{
    *pointsArraySize = 0;
    *pointsArray = *boxesArray = NULL;
    for (int i = 0; i < *numOfPlotters; i++)
        if (knownPlotter(instanceID, plotterIds[i]) < 0)
            return -2;
    return instance(instanceID) ? 0 : -2;
}

int getOscilloscopePoints(const int instanceID, const int oscilloscopeId, int *pointsArraySize, double **pointsArray)
{
    *pointsArraySize = 0;
    *pointsArray = NULL;
    Instance *in = instance(instanceID);
    return in && findDevice(in->oscilloscopes, in->numOscilloscopes, oscilloscopeId) >= 0 ? 0 : -2;
}

int getClosestPoint(int instanceID, int plotterId, double x_canvas, double *y_canvas, double *x, double *y)
{
    *y_canvas = *x = *y = 0.0;
    return -2;   /* no points */
}

void checkPlottersForSimplifications(const int instanceID)
{
}

/* ---------------------------------------------------------------- motor calculators: no solver */

int getASIM3PhaseValues(const int connType, const int P, const double U_ref_, const double freq, const double B_m, const double C_m, const double R_s, const double R_r, const double L_ms, const double L_ls, const double L_lr, const double rpm, double *T, double *I_rms, double *cos_phi, double *S)
{
    *T = *I_rms = *cos_phi = *S = 0.0;
    return -1;
}

int simASIM3Phase(const int handle, const int job, const int connType, const double P, const double U_ref, const double freq, const double B_m, const double C_m, const double R_s, const double R_r, const double L_ls, const double L_lr, const double L_ms, const double J, const double T_load, double *time, double *rpm, double *rmp_max, double *rmp_min, double *I_rms, double *S, double *cos_phi)
{
    *time = *rpm = *rmp_max = *rmp_min = *I_rms = *S = *cos_phi = 0.0;
    return -1;
}

int getSM3PhaseValues(const int connType, const double U_a_ref, const double freq, const double U_f_max, const double i_f_max, const double IfN_Ifmax, const double rpm_ref, const double i_f, const double T_load, const double B_m, const double C_m, const double R_s, const double L_ls, const double L_mq, const double L_md, double *P, double *I_rms, double *cos_phi, double *S)
{
    *P = *I_rms = *cos_phi = *S = 0.0;
    return -1;
}

int simSM3Phase(const int handle, const int job, const int connType, const double U_a_ref, const double freq, const double U_f_max, const double i_f_max, const double IfN_Ifmax, const double v_fd, const double T_load, const double P, const double B_m, const double C_m, const double J, const double R_s, const double L_ls, const double L_lfd, const double R_kd, const double L_lkd, const double R_kq1, const double L_lkq1, const double R_kq2, const double L_lkq2, const double L_mq, const double L_md, double *time, double *rpm, double *rmp_max, double *rmp_min, double *I_rms, double *S, double *cos_phi)
{
    *time = *rpm = *rmp_max = *rmp_min = *I_rms = *S = *cos_phi = 0.0;
    return -1;
}

int simCapacitorMotor(const int handle, const int job, const double U_ref, const double freq, const double T_load, const double P, const double B_m, const double C_m, const double J, const double N_r, const double C_B, const double R_s, const double L_ls, const double R_r, const double L_lr, const double L_ms, double *time, double *rpm, double *rmp_max, double *rmp_min, double *I_rms, double *S, double *cos_phi)
{
    *time = *rpm = *rmp_max = *rmp_min = *I_rms = *S = *cos_phi = 0.0;
    return -1;
}

int getParameterOf_DC_Motor_PermanentMagnet(const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_ref, const double i_ref, const double C_m, double *R_a, double *k, double *B_m)
{
    *R_a = *k = *B_m = 0.0;
    return -1;
}

int getParameterOf_DC_ShuntMotor(const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_a_ref, const double i_a_ref, const double U_f_ref, const double i_f_ref, const double C_m, double *R_f, double *R_a, double *L_af, double *B_m)
{
    *R_f = *R_a = *L_af = *B_m = 0.0;
    return -1;
}

int getParameterOf_DC_SeriesMotor(const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_a_ref, const double i_a_ref, const double C_m, double *R_f, double *R_a, double *L_af, double *B_m)
{
    *R_f = *R_a = *L_af = *B_m = 0.0;
    return -1;
}

int getParameterOf_UniversalMotor(const int voltageType, const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_ref, const double i_ref, const double freq, const double UAC_UDC, const double C_m, double *R, double *L_af, double *L, double *B_m)
{
    *R = *L_af = *L = *B_m = 0.0;
    return -1;
}

/* ---------------------------------------------------------------- GRAFCET parsers */

/* A variable is a name of letters, digits, '_' and '.', not starting with a digit: 0, else -1. */
int parseGrafcetVariable(const char *buffer)
{
    if (!buffer || !(isalpha((unsigned char)*buffer) || *buffer == '_'))
        return -1;
    for (const char *p = buffer; *p; p++)
        if (!(isalnum((unsigned char)*p) || *p == '_' || *p == '.'))
            return -1;
    return 0;
}

static int bracketsBalanced(const char *buffer, char open, char close)
{
    int depth = 0;
    for (const char *p = buffer; *p; p++) {
        if (*p == open) depth++;
        if (*p == close && --depth < 0) return 0;
    }
    return depth == 0;
}

/* Hands back the names a relation uses, separated by blanks: 0, or -1 if its brackets don't match. */
int parseGrafcetRelation(const char *buffer, char **parsed)
{
    parsedVariables[0] = 0;
    *parsed = parsedVariables;
    if (!buffer || !bracketsBalanced(buffer, '(', ')'))
        return -1;
    for (const char *p = buffer; *p;) {
        if (isalpha((unsigned char)*p) || *p == '_') {
            const char *start = p;
            while (isalnum((unsigned char)*p) || *p == '_' || *p == '.') p++;
            size_t used = strlen(parsedVariables), len = p - start;
            if (used + len + 2 < sizeof(parsedVariables)) {
                parsedVariables[used] = ' ';
                memcpy(parsedVariables + used + 1, start, len);
                parsedVariables[used + 1 + len] = 0;
            }
        } else if (isdigit((unsigned char)*p)) {
            while (isalnum((unsigned char)*p) || *p == '.') p++;
        } else {
            p++;
        }
    }
    return 0;
}

/* A forcing order ("G1{8}", "G2{}") needs text and matching braces: 0, else -1. */
int parseGrafcetForcingControl(const char *buffer)
{
    if (!buffer || !*buffer || !bracketsBalanced(buffer, '{', '}'))
        return -1;
    return 0;
}
