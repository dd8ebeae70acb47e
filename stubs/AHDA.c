/*
 * Stand-in for AHDA.dll, the native rules-store library that DatabaseManager calls.
 * It keeps the store as one plain XML file, UTF-8 on disk, at the path that the AHDA_STORE
 * environment variable names. The encryption flag is taken and not acted on: this stand-in
 * writes no cipher of its own. Strings cross as UTF-16 (CharSet.Unicode); a bool is a 4-byte int.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

/* Decodes UTF-8 into UTF-16 code units and returns their count; out may be NULL to count only. */
static long decode_utf8(const unsigned char *in, long length, uint16_t *out)
{
	long units = 0;
	long i = 0;
	while (i < length) {
		unsigned long c = in[i];
		int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (extra)
			c &= 0x3F >> extra;
		for (i++; extra > 0 && i < length; extra--, i++)
			c = (c << 6) | (in[i] & 0x3F);
		if (c >= 0x10000) {
			if (out) {
				out[units] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
				out[units + 1] = (uint16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
			}
			units += 2;
		} else {
			if (out)
				out[units] = (uint16_t)c;
			units++;
		}
	}
	return units;
}

/*
 * Copies the store into pszXml. When the buffer holds fewer than the store's characters plus the
 * terminator, it returns false with *dwBufferSize set to the size needed; when there is no store,
 * false with *dwBufferSize set to 0.
 */
int Load(int bReadFromEncrypted, uint16_t *pszXml, int *dwBufferSize)
{
	const char *path = getenv("AHDA_STORE");
	FILE *file = path ? fopen(path, "rb") : NULL;
	if (!file) {
		*dwBufferSize = 0;
		return 0;
	}
	fseek(file, 0, SEEK_END);
	long length = ftell(file);
	fseek(file, 0, SEEK_SET);
	unsigned char *bytes = malloc(length + 1);
	length = (long)fread(bytes, 1, length, file);
	fclose(file);

	long needed = decode_utf8(bytes, length, NULL) + 1;
	int result = needed <= *dwBufferSize;
	if (result)
		pszXml[decode_utf8(bytes, length, pszXml)] = 0;
	*dwBufferSize = (int)needed;
	free(bytes);
	return result;
}

/* Writes pszXml over the store, encoded as UTF-8. */
void Save(int bSaveAsEncrypted, const uint16_t *pszXml)
{
	const char *path = getenv("AHDA_STORE");
	FILE *file = path ? fopen(path, "wb") : NULL;
	if (!file)
		return;
	for (const uint16_t *p = pszXml; *p; p++) {
		unsigned long c = *p;
		if (c >= 0xD800 && c < 0xDC00 && p[1] >= 0xDC00 && p[1] < 0xE000) {
			c = 0x10000 + ((c - 0xD800) << 10) + (p[1] - 0xDC00);
			p++;
		}
		if (c < 0x80) {
			fputc((int)c, file);
		} else if (c < 0x800) {
			fputc(0xC0 | (int)(c >> 6), file);
			fputc(0x80 | (int)(c & 0x3F), file);
		} else if (c < 0x10000) {
			fputc(0xE0 | (int)(c >> 12), file);
			fputc(0x80 | (int)((c >> 6) & 0x3F), file);
			fputc(0x80 | (int)(c & 0x3F), file);
		} else {
			fputc(0xF0 | (int)(c >> 18), file);
			fputc(0x80 | (int)((c >> 12) & 0x3F), file);
			fputc(0x80 | (int)((c >> 6) & 0x3F), file);
			fputc(0x80 | (int)(c & 0x3F), file);
		}
	}
	fclose(file);
}
