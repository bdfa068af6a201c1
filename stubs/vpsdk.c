/*
 * Stand-in for the native client library vpsdk and for the universe server that it talks to,
 * neither of which can be had here. One universe lives in the process and every instance shares
 * it; nothing goes over a network. It exports the vp_* calls that src/VPSDK.Net.cs makes, and
 * numbers events, attributes and return codes as that file's enums number them.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

enum { VP_EVENT_CHAT, VP_EVENT_AVATAR_ADD, VP_EVENT_AVATAR_CHANGE, VP_EVENT_AVATAR_DELETE,
	VP_EVENT_OBJECT, VP_EVENT_OBJECT_CHANGE, VP_EVENT_OBJECT_DELETE, VP_EVENT_OBJECT_CLICK,
	VP_EVENT_WORLD_LIST, VP_HIGHEST_EVENT };
enum { VP_AVATAR_NAME, VP_CHAT_MESSAGE, VP_OBJECT_MODEL, VP_OBJECT_ACTION, VP_OBJECT_DESCRIPTION,
	VP_WORLD_NAME, VP_USER_NAME, VP_USER_EMAIL, VP_HIGHEST_STRING };
enum { VP_AVATAR_X, VP_AVATAR_Y, VP_AVATAR_Z, VP_AVATAR_YAW, VP_AVATAR_PITCH,
	VP_MY_X, VP_MY_Y, VP_MY_Z, VP_MY_YAW, VP_MY_PITCH,
	VP_OBJECT_X, VP_OBJECT_Y, VP_OBJECT_Z, VP_OBJECT_YAW, VP_OBJECT_PITCH, VP_OBJECT_ROLL,
	VP_HIGHEST_FLOAT };
enum { VP_AVATAR_SESSION, VP_AVATAR_TYPE, VP_MY_TYPE, VP_OBJECT_ID, VP_OBJECT_TYPE, VP_OBJECT_TIME,
	VP_OBJECT_USER_ID, VP_WORLD_STATE, VP_WORLD_USERS, VP_REFERENCE_NUMBER, VP_USER_ID,
	VP_USER_REGISTRATION_TIME, VP_USER_ONLINE_TIME, VP_USER_LAST_LOGIN, VP_HIGHEST_INT };
enum { Success, Version_Mismatch, Not_Initialized, Already_Initialized, String_Too_Long,
	Invalid_Password, World_Not_Found, World_Login_Error, Not_In_World, Connection_Error,
	No_Instance, Not_Implemented, No_Such_Attribute, Not_Allowed };

#define BIT(n) (1u << (n))
#define BITS(from, to) ((2u << (to)) - (1u << (from)))
/* The string, int and float attributes that an avatar and an object carry. */
#define AVATAR BIT(VP_AVATAR_NAME), BITS(VP_AVATAR_SESSION, VP_AVATAR_TYPE), BITS(VP_AVATAR_X, VP_AVATAR_PITCH)
#define OBJECT BITS(VP_OBJECT_MODEL, VP_OBJECT_DESCRIPTION), BITS(VP_OBJECT_ID, VP_OBJECT_USER_ID), BITS(VP_OBJECT_X, VP_OBJECT_ROLL)

/* A set of attributes: an instance's own, an avatar, an object or a queued event. */
typedef struct record {
	int event;
	char *s[VP_HIGHEST_STRING];
	int i[VP_HIGHEST_INT];
	float f[VP_HIGHEST_FLOAT];
	unsigned strings, ints, floats; /* bit n set: the record carries attribute n */
	struct record *next;
} record;

typedef struct world {
	char *name;
	int next_id;
	record *objects;
	struct world *next;
} world;

typedef struct instance {
	record attributes, avatar;
	void (*handlers[VP_HIGHEST_EVENT])(struct instance *);
	record *queue, *last;
	int connected, user_id;
	world *world;
	struct instance *next;
} instance;

static instance *instances;
static world *worlds;
static int next_session = 1, next_user_id = 1;

static void set_string(char **to, const char *value) {
	free(*to);
	*to = value ? strdup(value) : NULL;
}

static void copy(record *to, const record *from, unsigned strings, unsigned ints, unsigned floats) {
	for (int n = 0; n < VP_HIGHEST_STRING; n++)
		if (strings & BIT(n)) set_string(&to->s[n], from->s[n]);
	for (int n = 0; n < VP_HIGHEST_INT; n++)
		if (ints & BIT(n)) to->i[n] = from->i[n];
	for (int n = 0; n < VP_HIGHEST_FLOAT; n++)
		if (floats & BIT(n)) to->f[n] = from->f[n];
	to->strings |= strings;
	to->ints |= ints;
	to->floats |= floats;
}

static void release(record *r) {
	for (int n = 0; n < VP_HIGHEST_STRING; n++) free(r->s[n]);
	free(r);
}

/* Queues an event for one instance, carrying the named attributes of a record. */
static void post(instance *to, int event, const record *from, unsigned strings, unsigned ints, unsigned floats) {
	record *e = calloc(1, sizeof *e);
	e->event = event;
	copy(e, from, strings, ints, floats);
	if (to->last) to->last->next = e; else to->queue = e;
	to->last = e;
}

/* Queues an event for every instance in a world but one (NULL: none left out). */
static void broadcast(world *w, instance *except, int event, const record *from, unsigned strings, unsigned ints, unsigned floats) {
	for (instance *i = instances; i; i = i->next)
		if (i->world == w && i != except) post(i, event, from, strings, ints, floats);
}

static record **find_object(world *w, int id) {
	record **o = &w->objects;
	while (*o && (*o)->i[VP_OBJECT_ID] != id) o = &(*o)->next;
	return o;
}

int vp_init(int version) { return Success; }

instance *vp_create(void) {
	instance *self = calloc(1, sizeof *self);
	self->next = instances;
	instances = self;
	return self;
}

int vp_event_set(instance *self, int event, void (*handler)(instance *)) {
	self->handlers[event] = handler;
	return Success;
}

const char *vp_string(instance *self, int name) {
	return (unsigned)name < VP_HIGHEST_STRING ? self->attributes.s[name] : NULL;
}

int vp_int(instance *self, int name) {
	return (unsigned)name < VP_HIGHEST_INT ? self->attributes.i[name] : 0;
}

float vp_float(instance *self, int name) {
	return (unsigned)name < VP_HIGHEST_FLOAT ? self->attributes.f[name] : 0;
}

int vp_string_set(instance *self, int name, const char *value) {
	if ((unsigned)name >= VP_HIGHEST_STRING) return No_Such_Attribute;
	set_string(&self->attributes.s[name], value);
	return Success;
}

int vp_int_set(instance *self, int name, int value) {
	if ((unsigned)name >= VP_HIGHEST_INT) return No_Such_Attribute;
	self->attributes.i[name] = value;
	return Success;
}

int vp_float_set(instance *self, int name, float value) {
	if ((unsigned)name >= VP_HIGHEST_FLOAT) return No_Such_Attribute;
	self->attributes.f[name] = value;
	return Success;
}

int vp_connect_universe(instance *self, const char *host, int port) {
	if (!host || !*host) return Connection_Error;
	self->connected = 1;
	return Success;
}

int vp_login(instance *self, const char *username, const char *password, const char *botname) {
	if (!self->connected) return Not_Initialized;
	if (!username || !*username || !password || !*password) return Invalid_Password;
	set_string(&self->avatar.s[VP_AVATAR_NAME], botname);
	self->user_id = next_user_id++;
	return Success;
}

int vp_enter(instance *self, const char *name) {
	if (!self->user_id) return Not_Allowed;
	if (!name || !*name) return World_Not_Found;
	world *w = worlds;
	while (w && strcmp(w->name, name)) w = w->next;
	if (!w) {
		w = calloc(1, sizeof *w);
		w->name = strdup(name);
		w->next_id = 1;
		w->next = worlds;
		worlds = w;
	}
	if (self->world)
		broadcast(self->world, self, VP_EVENT_AVATAR_DELETE, &self->avatar, BIT(VP_AVATAR_NAME), BIT(VP_AVATAR_SESSION), 0);
	self->world = w;
	self->avatar.i[VP_AVATAR_SESSION] = next_session++;
	broadcast(w, self, VP_EVENT_AVATAR_ADD, &self->avatar, AVATAR);
	for (instance *i = instances; i; i = i->next)
		if (i->world == w && i != self) post(self, VP_EVENT_AVATAR_ADD, &i->avatar, AVATAR);
	return Success;
}

int vp_say(instance *self, const char *message) {
	if (!self->world) return Not_In_World;
	if (message && strlen(message) > 255) return String_Too_Long;
	set_string(&self->avatar.s[VP_CHAT_MESSAGE], message);
	broadcast(self->world, NULL, VP_EVENT_CHAT, &self->avatar, BIT(VP_AVATAR_NAME) | BIT(VP_CHAT_MESSAGE), BIT(VP_AVATAR_SESSION), 0);
	return Success;
}

int vp_state_change(instance *self) {
	if (!self->world) return Not_In_World;
	for (int n = 0; n <= VP_AVATAR_PITCH; n++)
		self->avatar.f[VP_AVATAR_X + n] = self->attributes.f[VP_MY_X + n];
	self->avatar.i[VP_AVATAR_TYPE] = self->attributes.i[VP_MY_TYPE];
	broadcast(self->world, self, VP_EVENT_AVATAR_CHANGE, &self->avatar, AVATAR);
	return Success;
}

void vp_query_cell(instance *self, int x, int z) {
	if (!self->world) return;
	for (record *o = self->world->objects; o; o = o->next)
		if (floorf(o->f[VP_OBJECT_X] / 10) == x && floorf(o->f[VP_OBJECT_Z] / 10) == z)
			post(self, VP_EVENT_OBJECT, o, OBJECT);
}

int vp_object_add(instance *self) {
	if (!self->world) return Not_In_World;
	record *o = calloc(1, sizeof *o);
	copy(o, &self->attributes, OBJECT);
	o->i[VP_OBJECT_ID] = self->world->next_id++;
	o->i[VP_OBJECT_USER_ID] = self->user_id;
	o->i[VP_OBJECT_TIME] = (int)time(NULL);
	o->next = self->world->objects;
	self->world->objects = o;
	broadcast(self->world, NULL, VP_EVENT_OBJECT, o, OBJECT);
	return Success;
}

int vp_object_change(instance *self) {
	if (!self->world) return Not_In_World;
	record *o = *find_object(self->world, self->attributes.i[VP_OBJECT_ID]);
	if (!o) return Not_Allowed;
	copy(o, &self->attributes, BITS(VP_OBJECT_MODEL, VP_OBJECT_DESCRIPTION), BIT(VP_OBJECT_TYPE), BITS(VP_OBJECT_X, VP_OBJECT_ROLL));
	broadcast(self->world, NULL, VP_EVENT_OBJECT_CHANGE, o, OBJECT);
	return Success;
}

int vp_object_delete(instance *self) {
	if (!self->world) return Not_In_World;
	record **link = find_object(self->world, self->attributes.i[VP_OBJECT_ID]), *o = *link;
	if (!o) return Not_Allowed;
	*link = o->next;
	broadcast(self->world, NULL, VP_EVENT_OBJECT_DELETE, o, 0, BIT(VP_OBJECT_ID), 0);
	release(o);
	return Success;
}

/* Delivers the events queued when it is called; those that their handlers cause wait for the next call. */
int vp_wait(instance *self, int time) {
	record *e = self->queue;
	if (!e && time > 0) usleep(time * 1000);
	self->queue = self->last = NULL;
	while (e) {
		record *next = e->next;
		copy(&self->attributes, e, e->strings, e->ints, e->floats);
		if (self->handlers[e->event]) self->handlers[e->event](self);
		release(e);
		e = next;
	}
	return Success;
}
