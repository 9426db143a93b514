/*
 * Stand-in for the native XNET library (nixlvapi), a hardware driver that can't be had here.
 * It serves the objects of a plain text file, named by the environment variable XNET_STUB_DATA,
 * else the sample objects.txt beside this source. One object a line, comma-separated:
 *   class (as in NixlvApi.XNETRefClass),database (empty for hardware),name,number
 * A database is an alias whose number is its baud rate; a cluster's database is "Db", a frame's
 * or signal's "Db.Cluster".
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_OBJECTS 256
#define MAX_TEXT 256
#define FAILED (-1)
/* The reference of the in-memory database; object references are their index + 1. */
#define MEMORY_REFERENCE (MAX_OBJECTS + 1)

/* In the order of NixlvApi.XNETRefClass. */
static const char *classNames[] = { "Interface", "Session", "Database", "Cluster", "Frame", "Signal", "PDU", "ECU",
                                    "LINSched", "Terminal", "Subframe", "LINSchedEntry", "Device" };
enum { CLASS_COUNT = sizeof classNames / sizeof *classNames };
enum { INTERFACE = 0, DATABASE = 2, CLUSTER = 3, FRAME = 4, SIGNAL = 5, PDU = 6, ECU = 7, LINSCHED = 8 };

struct object
{
    int used;
    int refClass;
    char database[MAX_TEXT];
    char name[MAX_TEXT];
    uint64_t number;
    char path[MAX_TEXT]; /* a database alias's file */
    int open;            /* a database that NxdbOpenDatabase opened */
};

static struct object objects[MAX_OBJECTS];
static int objectCount = -1;
static int memoryOpen;
static char dataPath[4 * MAX_TEXT];

static struct object *add(int refClass, const char *database, const char *name, uint64_t number)
{
    int i = 0;
    while (i < objectCount && objects[i].used)
    {
        i++;
    }
    if (i == MAX_OBJECTS)
    {
        return NULL;
    }
    if (i == objectCount)
    {
        objectCount++;
    }
    struct object *object = &objects[i];
    memset(object, 0, sizeof *object);
    object->used = 1;
    object->refClass = refClass;
    snprintf(object->database, sizeof object->database, "%s", database);
    snprintf(object->name, sizeof object->name, "%s", name);
    object->number = number;
    return object;
}

static void load(void)
{
    if (objectCount >= 0)
    {
        return;
    }
    objectCount = 0;
    const char *variable = getenv("XNET_STUB_DATA");
    snprintf(dataPath, sizeof dataPath, "%s", variable && *variable ? variable : XNET_STUB_SAMPLE);
    FILE *file = fopen(dataPath, "r");
    if (!file)
    {
        return;
    }
    char line[4 * MAX_TEXT];
    while (fgets(line, sizeof line, file))
    {
        line[strcspn(line, "\r\n")] = '\0';
        char *fields[4] = { line };
        int count = 1;
        for (char *comma = line; count < 4 && (comma = strchr(comma, ',')); count++)
        {
            *comma++ = '\0';
            fields[count] = comma;
        }
        for (int refClass = 0; count == 4 && refClass < CLASS_COUNT; refClass++)
        {
            if (strcmp(fields[0], classNames[refClass]) == 0)
            {
                add(refClass, fields[1], fields[2], strtoull(fields[3], NULL, 10));
            }
        }
    }
    fclose(file);
}

static struct object *find(int refClass, const char *name)
{
    load();
    for (int i = 0; name && i < objectCount; i++)
    {
        if (objects[i].used && objects[i].refClass == refClass && strcmp(objects[i].name, name) == 0)
        {
            return &objects[i];
        }
    }
    return NULL;
}

static struct object *byReference(uint32_t reference)
{
    load();
    return reference >= 1 && (int)reference <= objectCount && objects[reference - 1].used ? &objects[reference - 1] : NULL;
}

/* Empty on either side, equal, or one of the two is the other followed by "." and more. */
static int matches(const char *database, const char *wanted)
{
    size_t length = strlen(database), wantedLength = strlen(wanted);
    if (length == 0 || wantedLength == 0)
    {
        return 1;
    }
    size_t shorter = length < wantedLength ? length : wantedLength;
    const char *longer = length < wantedLength ? wanted : database;
    return strncmp(database, wanted, shorter) == 0 && (length == wantedLength || longer[shorter] == '.');
}

/* Writes the comma-separated names of a class (when names is not NULL) and gives their length. */
static int list(int refClass, const char *database, char *names, uint32_t *namesLength)
{
    load();
    const char *wanted = database ? database : "";
    if (refClass < 0 || refClass >= CLASS_COUNT)
    {
        return FAILED;
    }
    if (*wanted)
    {
        char alias[MAX_TEXT];
        snprintf(alias, sizeof alias, "%.*s", (int)strcspn(wanted, "."), wanted);
        if (!find(DATABASE, alias))
        {
            return FAILED;
        }
    }
    size_t length = 0;
    for (int i = 0; i < objectCount; i++)
    {
        struct object *object = &objects[i];
        if (!object->used || object->refClass != refClass || !matches(object->database, wanted))
        {
            continue;
        }
        char entry[3 * MAX_TEXT];
        if (refClass == CLUSTER)
        {
            snprintf(entry, sizeof entry, "%s.%s", object->database, object->name);
        }
        else if (refClass == FRAME || refClass == SIGNAL || refClass == PDU || refClass == ECU || refClass == LINSCHED)
        {
            snprintf(entry, sizeof entry, "%s\n%s", object->name, object->database);
        }
        else
        {
            snprintf(entry, sizeof entry, "%s", object->name);
        }
        if (names)
        {
            sprintf(names + length, "%s%s", length ? "," : "", entry);
        }
        length += strlen(entry) + (length ? 1 : 0);
    }
    if (namesLength)
    {
        *namesLength = (uint32_t)length;
    }
    return 0;
}

int32_t NixlvGetResourcesLength(int32_t connType, uint32_t connRef, int32_t refType, const char *database, uint32_t *namesLength)
{
    return list(refType, database, NULL, namesLength);
}

int32_t NixlvGetResources(int32_t connType, uint32_t connRef, int32_t refType, const char *database, char *names)
{
    if (names)
    {
        *names = '\0';
    }
    return list(refType, database, names, NULL);
}

int32_t NixlvHandlePort(int32_t connType, uint32_t connRef, const char *portName, int32_t function)
{
    return find(INTERFACE, portName) ? 0 : FAILED;
}

int32_t XnetGetPath(int32_t pathType, int32_t pathSubType, char *path, uint32_t size)
{
    load();
    const char *slash = strrchr(dataPath, '/');
    size_t length = slash ? (size_t)(slash - dataPath) : 1;
    if (length + 1 > size)
    {
        return FAILED;
    }
    snprintf(path, size, "%.*s", (int)length, slash ? dataPath : ".");
    return 0;
}

int32_t NxdbAddAlias64(const char *alias, const char *filePath, uint64_t baudRate)
{
    if (!alias || !*alias)
    {
        return FAILED;
    }
    struct object *database = find(DATABASE, alias);
    if (!database && !(database = add(DATABASE, "", alias, baudRate)))
    {
        return FAILED;
    }
    database->number = baudRate;
    snprintf(database->path, sizeof database->path, "%s", filePath ? filePath : "");
    return 0;
}

int32_t NxdbRemoveAlias(const char *alias)
{
    struct object *database = find(DATABASE, alias);
    if (!database)
    {
        return FAILED;
    }
    database->used = 0;
    return 0;
}

int32_t NxdbOpenDatabase(const char *name, uint32_t *reference)
{
    *reference = 0;
    if (name && strcmp(name, ":memory:") == 0)
    {
        memoryOpen = 1;
        *reference = MEMORY_REFERENCE;
        return 0;
    }
    struct object *database = find(DATABASE, name);
    if (!database)
    {
        return FAILED;
    }
    database->open = 1;
    *reference = (uint32_t)(database - objects) + 1;
    return 0;
}

int32_t NxdbCloseDatabase(uint32_t reference, uint32_t closeAll)
{
    struct object *database = byReference(reference);
    if (closeAll)
    {
        for (int i = 0; i < objectCount; i++)
        {
            objects[i].open = 0;
        }
        memoryOpen = 0;
        return 0;
    }
    if (reference == MEMORY_REFERENCE && memoryOpen)
    {
        memoryOpen = 0;
        return 0;
    }
    if (!database || database->refClass != DATABASE || !database->open)
    {
        return FAILED;
    }
    database->open = 0;
    return 0;
}

int32_t NxdbFindObject(uint32_t parentObjectRef, int32_t objectClass, const char *objectName, uint32_t *reference)
{
    struct object *parent = byReference(parentObjectRef);
    *reference = 0;
    if (!parent || parent->refClass != DATABASE || !parent->open || !objectName)
    {
        return FAILED;
    }
    for (int i = 0; i < objectCount; i++)
    {
        struct object *object = &objects[i];
        if (object->used && object->refClass == objectClass && *object->database
            && matches(object->database, parent->name) && strcmp(object->name, objectName) == 0)
        {
            *reference = (uint32_t)i + 1;
            return 0;
        }
    }
    return FAILED;
}

int32_t NxdbGetProperty(uint32_t objectRef, uint32_t propertyID, uint32_t propertySize, uint32_t *propertyValue)
{
    struct object *object = byReference(objectRef);
    *propertyValue = 0;
    if (!object)
    {
        return FAILED;
    }
    *propertyValue = (uint32_t)object->number;
    return 0;
}
