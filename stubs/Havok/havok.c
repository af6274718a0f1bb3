/*
 * Stand-in for the native animation library "Havok" that HavokDLL.cs imports: skeletons,
 * animations bound to them, a looping local time per animated skeleton and sampled local poses.
 * Errors go to the callback InitHavok registers. Skeleton and animation bytes are plain text:
 *
 * Skeleton: one bone a line, "parent name"; parent is -1 for a root or the index of an earlier
 * bone (bones count from 0); the name is the rest of the line.
 *   -1 Master
 *   0 Pelvis
 *   1 Spine
 * Animation: the duration in seconds on the first line, then one key a line,
 * "time bone tx ty tz qx qy qz qw [sx sy sz]" (scale 1 1 1 unless given).
 *   2.0
 *   0 1 0 0 0 0 0 0 1
 *   2 1 0 1 0 0 0.7071 0 0.7071 2 2 2
 * Blank lines are skipped. Sampling lerps translation and scale and normalizes the lerp of the
 * rotation (along the shorter arc) between a bone's keys around the local time; before the
 * first key and after the last the nearest key holds; a bone without keys gets the identity.
 */
#include <ctype.h>
#include <math.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct { int16_t ParentIndex; char *Name; } Bone;
typedef struct { int Id; int BoneCount; Bone *Bones; } SkeletonData;
typedef struct { float t[3], q[4], s[3]; } Xform;
typedef struct { Xform *BoneTransforms; } PoseData;

typedef struct { int id, count; Bone *bones; } Skel;
typedef struct { float time; int bone; Xform x; } Key;
typedef struct { int id, count; float duration, time; Key *keys; } Anim;

static void (*report)(const char *);
static Skel *skels;
static Anim *anims;
static int skelCount, animCount, nextId = 1;
static const Xform identity = { { 0, 0, 0 }, { 0, 0, 0, 1 }, { 1, 1, 1 } };

static void fail(const char *fmt, ...)
{
	char text[512];
	va_list args;
	va_start(args, fmt);
	vsnprintf(text, sizeof text, fmt, args);
	va_end(args);
	if (report)
		report(text);
}

static int blank(const char *s)
{
	while (isspace((unsigned char)*s))
		s++;
	return *s == 0;
}

/* A zero-ended copy of the bytes, or NULL (reported) when they hold a zero byte. */
static char *text(const char *bytes, int length)
{
	if (memchr(bytes, 0, length)) {
		fail("Havok: the bytes are not stand-in text");
		return NULL;
	}
	char *s = malloc(length + 1);
	memcpy(s, bytes, length);
	s[length] = 0;
	return s;
}

static char *readFile(const char *path, int *length)
{
	FILE *f = fopen(path, "rb");
	if (!f) {
		fail("Havok: cannot open \"%s\"", path);
		return NULL;
	}
	fseek(f, 0, SEEK_END);
	*length = (int)ftell(f);
	rewind(f);
	char *bytes = malloc(*length + 1);
	*length = (int)fread(bytes, 1, *length, f);
	fclose(f);
	return bytes;
}

/* Cuts the next line off *s (NULL at the end). */
static char *nextLine(char **s)
{
	char *line = *s, *end = line ? strchr(line, '\n') : NULL;
	*s = end ? end + 1 : NULL;
	if (end)
		*end = 0;
	return line;
}

static Skel *findSkel(int id)
{
	for (int i = 0; i < skelCount; i++)
		if (skels[i].id == id)
			return &skels[i];
	fail("Havok: unknown skeleton id %d", id);
	return NULL;
}

static Anim *findAnim(int id)
{
	for (int i = 0; i < animCount; i++)
		if (anims[i].id == id)
			return &anims[i];
	fail("Havok: unknown animated skeleton id %d", id);
	return NULL;
}

static void freeBones(Bone *bones, int count)
{
	for (int i = 0; i < count; i++)
		free(bones[i].Name);
	free(bones);
}

EXPORT void InitHavok(void (*fn)(const char *))
{
	report = fn;
}

EXPORT void LoadSkeletonFromBytes(const char *bytes, int length, SkeletonData *out)
{
	char *s = text(bytes, length), *rest = s, *line;
	Skel k = { 0, 0, NULL };
	int lineNo = 0;
	*out = (SkeletonData){ 0, 0, NULL };
	while ((line = nextLine(&rest))) {
		int parent, n = 0;
		lineNo++;
		if (blank(line))
			continue;
		char *name = line, *end;
		if (sscanf(line, "%d%n", &parent, &n) == 1 && isspace((unsigned char)line[n]))
			for (name = line + n; isspace((unsigned char)*name); name++)
				;
		end = name + strlen(name);
		while (end > name && isspace((unsigned char)end[-1]))
			*--end = 0;
		if (name == line || *name == 0 || parent < -1 || parent >= k.count) {
			fail("Havok: skeleton line %d does not parse: %s", lineNo, line);
			freeBones(k.bones, k.count);
			free(s);
			return;
		}
		k.bones = realloc(k.bones, (k.count + 1) * sizeof(Bone));
		k.bones[k.count].ParentIndex = (int16_t)parent;
		k.bones[k.count++].Name = strcpy(malloc(strlen(name) + 1), name);
	}
	if (!s)
		return;
	free(s);
	k.id = nextId++;
	skels = realloc(skels, (skelCount + 1) * sizeof(Skel));
	skels[skelCount++] = k;
	out->Id = k.id;
	out->BoneCount = k.count;
	out->Bones = k.count ? memcpy(malloc(k.count * sizeof(Bone)), k.bones, k.count * sizeof(Bone)) : NULL;
}

EXPORT void LoadSkeletonFile(const char *path, SkeletonData *out)
{
	int length;
	char *bytes = readFile(path, &length);
	*out = (SkeletonData){ 0, 0, NULL };
	if (bytes)
		LoadSkeletonFromBytes(bytes, length, out);
	free(bytes);
}

EXPORT void UnloadSkeletonFile(int id)
{
	Skel *k = findSkel(id);
	if (k) {
		freeBones(k->bones, k->count);
		*k = skels[--skelCount];
	}
}

static int byBoneThenTime(const void *a, const void *b)
{
	const Key *x = a, *y = b;
	return x->bone != y->bone ? x->bone - y->bone : (x->time > y->time) - (x->time < y->time);
}

EXPORT int AnimateSkeletonFromBytes(int skelId, const char *bytes, int length)
{
	Skel *k = findSkel(skelId);
	char *s = k ? text(bytes, length) : NULL, *rest = s, *line;
	Anim a = { 0, 0, -1, 0, NULL };
	int lineNo = 0;
	if (!s)
		return 0;
	while ((line = nextLine(&rest))) {
		Key key = { 0, 0, identity };
		Xform *x = &key.x;
		int n = 0, m = 0;
		lineNo++;
		if (blank(line))
			continue;
		int isDuration = a.duration < 0, ok = isDuration
			? sscanf(line, "%f%n", &a.duration, &n) == 1 && a.duration >= 0 && blank(line + n)
			: sscanf(line, "%f %d %f %f %f %f %f %f %f%n", &key.time, &key.bone, &x->t[0], &x->t[1], &x->t[2],
				&x->q[0], &x->q[1], &x->q[2], &x->q[3], &n) == 9 && key.bone >= 0 && key.bone < k->count
				&& (blank(line + n) || (sscanf(line + n, "%f %f %f%n", &x->s[0], &x->s[1], &x->s[2], &m) == 3
				&& blank(line + n + m)));
		if (!ok) {
			fail("Havok: animation line %d does not parse: %s", lineNo, line);
			free(a.keys);
			free(s);
			return 0;
		}
		if (!isDuration) {
			a.keys = realloc(a.keys, (a.count + 1) * sizeof(Key));
			a.keys[a.count++] = key;
		}
	}
	free(s);
	if (a.duration < 0) {
		fail("Havok: animation has no duration line");
		return 0;
	}
	if (a.count)
		qsort(a.keys, a.count, sizeof(Key), byBoneThenTime);
	a.id = nextId++;
	anims = realloc(anims, (animCount + 1) * sizeof(Anim));
	anims[animCount++] = a;
	return a.id;
}

EXPORT int AnimateSkeleton(int skelId, const char *path)
{
	int length, id = 0;
	char *bytes = findSkel(skelId) ? readFile(path, &length) : NULL;
	if (bytes)
		id = AnimateSkeletonFromBytes(skelId, bytes, length);
	free(bytes);
	return id;
}

EXPORT void UnloadAnimatedSkeleton(int id)
{
	Anim *a = findAnim(id);
	if (a) {
		free(a->keys);
		*a = anims[--animCount];
	}
}

EXPORT void StepAnimatedSkeleton(int id, float deltaTime)
{
	Anim *a = findAnim(id);
	if (a)
		a->time = a->duration > 0 ? fmodf(a->time + deltaTime, a->duration) : 0;
}

static Xform blend(const Key *a, const Key *b, float t)
{
	float f = (t - a->time) / (b->time - a->time), dot = 0, len = 0;
	Xform x;
	for (int i = 0; i < 4; i++)
		dot += a->x.q[i] * b->x.q[i];
	for (int i = 0; i < 3; i++) {
		x.t[i] = a->x.t[i] + (b->x.t[i] - a->x.t[i]) * f;
		x.s[i] = a->x.s[i] + (b->x.s[i] - a->x.s[i]) * f;
	}
	for (int i = 0; i < 4; i++) {
		x.q[i] = a->x.q[i] + ((dot < 0 ? -b->x.q[i] : b->x.q[i]) - a->x.q[i]) * f;
		len += x.q[i] * x.q[i];
	}
	len = sqrtf(len);
	for (int i = 0; len > 0 && i < 4; i++)
		x.q[i] /= len;
	return x;
}

EXPORT void SampleAnimatedSkeleton(int skelId, int animId, PoseData *pose)
{
	Skel *k = findSkel(skelId);
	Anim *a = k ? findAnim(animId) : NULL;
	if (!k)
		return;
	for (int i = 0; i < k->count; i++)
		pose->BoneTransforms[i] = identity;
	for (int i = 0, end; a && i < a->count; i = end) {
		int j = i, bone = a->keys[i].bone;
		for (end = i; end < a->count && a->keys[end].bone == bone; end++)
			;
		while (j < end && a->keys[j].time <= a->time)
			j++;
		if (bone < k->count)
			pose->BoneTransforms[bone] = j == i ? a->keys[i].x
				: j == end ? a->keys[end - 1].x : blend(&a->keys[j - 1], &a->keys[j], a->time);
	}
}

EXPORT void LoadCollisionDataFile(const char *path)
{
	int length;
	free(readFile(path, &length));
}

EXPORT void ShutdownHavok(void)
{
	for (int i = 0; i < skelCount; i++)
		freeBones(skels[i].bones, skels[i].count);
	for (int i = 0; i < animCount; i++)
		free(anims[i].keys);
	free(skels);
	free(anims);
	skels = NULL, anims = NULL, skelCount = animCount = 0;
}
