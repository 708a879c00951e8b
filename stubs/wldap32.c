/*
 * Stand-in for Windows' WLDAP32.dll, for running RalraRo.Ldap under Mono on
 * Linux. It exports the WLDAP32 entry points the library calls and hands the
 * work to OpenLDAP's libldap, converting UTF-16 strings to and from UTF-8 and
 * Windows' struct layouts to OpenLDAP's. Mono maps "WLDAP32.dll" to this file
 * with a dllmap. Entry points whose C signature is the same in OpenLDAP
 * (ldap_msgfree, ldap_unbind, ldap_first_entry, ldap_next_entry,
 * ldap_count_entries, ber_free) have no code here: Mono finds them in libldap
 * through this library's DT_NEEDED.
 *
 * Build: gcc -shared -fPIC -O2 -Wall -o libwldap32.so stubs/wldap32.c \
 *            -Wl,--no-as-needed -lldap -llber
 *
 * Result codes: OpenLDAP's negative client-side codes (-1 LDAP_SERVER_DOWN to
 * -17 LDAP_REFERRAL_LIMIT_EXCEEDED) are returned as Windows' 0x51 to 0x61,
 * and ldap_err2stringW maps them back. Strings returned are this library's
 * own malloc'd UTF-16 copies, freed by ldap_memfreeW / ldap_value_freeW.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/time.h>

/* WLDAP32's ldap_value_free_len takes Windows' berval layout: keep
   OpenLDAP's declaration out of the way so ours can use the real name. */
#define ldap_value_free_len ldap_value_free_len_openldap
#include <ldap.h>
#undef ldap_value_free_len

struct wberval {
	uint32_t bv_len;
	char *bv_val;
};

struct wldapmod {
	uint32_t mod_op;
	unsigned short *mod_type;
	struct wberval **mod_bvals;	/* only LDAP_MOD_BVALUES is supported */
};

struct l_timeval {
	int32_t tv_sec;
	int32_t tv_usec;
};

/* UTF-16 -> UTF-8, malloc'd; unpaired surrogates become U+FFFD. */
static char *to_utf8(const unsigned short *s)
{
	size_t n = 0, i;
	char *out, *o;

	if (!s)
		return NULL;
	while (s[n])
		n++;
	if (!(o = out = malloc(3 * n + 1)))
		return NULL;
	for (i = 0; i < n; i++) {
		uint32_t c = s[i];

		if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		else if (c >= 0xD800 && c < 0xE000)
			c = 0xFFFD;
		if (c < 0x80) {
			*o++ = c;
		} else if (c < 0x800) {
			*o++ = 0xC0 | c >> 6;
			*o++ = 0x80 | (c & 0x3F);
		} else if (c < 0x10000) {
			*o++ = 0xE0 | c >> 12;
			*o++ = 0x80 | (c >> 6 & 0x3F);
			*o++ = 0x80 | (c & 0x3F);
		} else {
			*o++ = 0xF0 | c >> 18;
			*o++ = 0x80 | (c >> 12 & 0x3F);
			*o++ = 0x80 | (c >> 6 & 0x3F);
			*o++ = 0x80 | (c & 0x3F);
		}
	}
	*o = 0;
	return out;
}

/* UTF-8 -> UTF-16, malloc'd; invalid sequences become U+FFFD. */
static unsigned short *to_utf16(const char *s)
{
	const unsigned char *p = (const unsigned char *)s;
	unsigned short *out, *o;

	if (!s)
		return NULL;
	if (!(o = out = malloc((strlen(s) + 1) * sizeof *out)))
		return NULL;
	while (*p) {
		uint32_t c = *p++, min = 0;
		int more = 0;

		if (c >= 0xF8 || (c >= 0x80 && c < 0xC0))
			c = 0xFFFD;
		else if (c >= 0xF0)
			c &= 0x07, more = 3, min = 0x10000;
		else if (c >= 0xE0)
			c &= 0x0F, more = 2, min = 0x800;
		else if (c >= 0xC0)
			c &= 0x1F, more = 1, min = 0x80;
		for (; more && (*p & 0xC0) == 0x80; more--)
			c = c << 6 | (*p++ & 0x3F);
		if (more || c < min || c > 0x10FFFF || (c >= 0xD800 && c < 0xE000))
			c = 0xFFFD;
		if (c >= 0x10000) {
			c -= 0x10000;
			*o++ = 0xD800 | c >> 10;
			*o++ = 0xDC00 | (c & 0x3FF);
		} else {
			*o++ = c;
		}
	}
	*o = 0;
	return out;
}

/* OpenLDAP result code -> Windows' (client-side errors are 0x51..0x61). */
static unsigned int wcode(int rc)
{
	return rc <= LDAP_SERVER_DOWN && rc >= LDAP_REFERRAL_LIMIT_EXCEEDED
		? (unsigned int)(LDAP_OTHER - rc) : (unsigned int)rc;
}

static struct errtext {
	unsigned int code;
	unsigned short *text;
	struct errtext *next;
} *errtexts;
static pthread_mutex_t errlock = PTHREAD_MUTEX_INITIALIZER;

unsigned short *ldap_err2stringW(unsigned int err)
{
	struct errtext *e;
	int rc = err > LDAP_OTHER && err <= LDAP_OTHER - LDAP_REFERRAL_LIMIT_EXCEEDED
		? LDAP_OTHER - (int)err : (int)err;

	pthread_mutex_lock(&errlock);
	for (e = errtexts; e && e->code != err; e = e->next)
		;
	if (!e && (e = malloc(sizeof *e))) {
		e->code = err;
		e->text = to_utf16(ldap_err2string(rc));
		e->next = errtexts;
		errtexts = e;
	}
	pthread_mutex_unlock(&errlock);
	return e ? e->text : NULL;
}

LDAP *ldap_sslinitW(const unsigned short *host, unsigned int port, int secure)
{
	char *h = to_utf8(host), url[1024];
	LDAP *ld = NULL;

	if (!port)
		port = secure ? LDAPS_PORT : LDAP_PORT;
	snprintf(url, sizeof url, "%s://%s:%u", secure ? "ldaps" : "ldap", h ? h : "", port);
	free(h);
	if (ldap_initialize(&ld, url) != LDAP_SUCCESS)
		return NULL;
	/* Mono's garbage collector stops threads with signals: a wait that they interrupt is
	   resumed, as WLDAP32's is, instead of failing with LDAP_SERVER_DOWN. */
	ldap_set_option(ld, LDAP_OPT_RESTART, LDAP_OPT_ON);
	return ld;
}

LDAP *ldap_initW(const unsigned short *host, unsigned int port)
{
	return ldap_sslinitW(host, port, 0);
}

unsigned int ldap_set_optionW(LDAP *ld, int option, void *value)
{
	return ldap_set_option(ld, option, value) == LDAP_OPT_SUCCESS
		? LDAP_SUCCESS : wcode(LDAP_PARAM_ERROR);
}

unsigned int ldap_simple_bind_sW(LDAP *ld, unsigned short *dn, unsigned short *passwd)
{
	char *d = to_utf8(dn), *p = to_utf8(passwd);
	struct berval cred = { p ? strlen(p) : 0, p };
	int rc;

	rc = ldap_sasl_bind_s(ld, d && *d ? d : NULL, LDAP_SASL_SIMPLE, &cred, NULL, NULL, NULL);
	free(d);
	free(p);
	return wcode(rc);
}

unsigned int ldap_search_ext_sW(LDAP *ld, unsigned short *base, unsigned int scope,
	unsigned short *filter, unsigned short **attrs, unsigned int attrsonly,
	void **serverctrls, void **clientctrls, struct l_timeval *timeout,
	unsigned int sizelimit, LDAPMessage **res)
{
	char *b = to_utf8(base), *f = to_utf8(filter), **a = NULL;
	struct timeval tv = { 0, 0 };
	size_t n = 0, i;
	int rc;

	if (attrs) {
		while (attrs[n])
			n++;
		if (!(a = calloc(n + 1, sizeof *a))) {
			free(b);
			free(f);
			return wcode(LDAP_NO_MEMORY);
		}
		for (i = 0; i < n; i++)
			a[i] = to_utf8(attrs[i]);
	}
	if (timeout) {
		tv.tv_sec = timeout->tv_sec;
		tv.tv_usec = timeout->tv_usec;
	}
	rc = ldap_search_ext_s(ld, b, (int)scope, f, a, (int)attrsonly, NULL, NULL,
		timeout && (timeout->tv_sec || timeout->tv_usec) ? &tv : NULL,
		(int)sizelimit, res);
	for (i = 0; i < n; i++)
		free(a[i]);
	free(a);
	free(b);
	free(f);
	return wcode(rc);
}

unsigned short *ldap_get_dnW(LDAP *ld, LDAPMessage *entry)
{
	char *dn = ldap_get_dn(ld, entry);
	unsigned short *w = to_utf16(dn);

	ldap_memfree(dn);
	return w;
}

void ldap_memfreeW(unsigned short *p)
{
	free(p);
}

static unsigned short *attr_name(char *a)
{
	unsigned short *w = to_utf16(a);

	ldap_memfree(a);
	return w;
}

unsigned short *ldap_first_attributeW(LDAP *ld, LDAPMessage *entry, BerElement **ber)
{
	return attr_name(ldap_first_attribute(ld, entry, ber));
}

unsigned short *ldap_next_attributeW(LDAP *ld, LDAPMessage *entry, BerElement *ber)
{
	return attr_name(ldap_next_attribute(ld, entry, ber));
}

/* Frees a NULL-terminated array of this library's own copies. */
static unsigned int free_array(void **vals)
{
	size_t i;

	if (vals) {
		for (i = 0; vals[i]; i++)
			free(vals[i]);
		free(vals);
	}
	return LDAP_SUCCESS;
}

unsigned int ldap_value_free_len(struct wberval **vals)
{
	return free_array((void **)vals);
}

struct wberval **ldap_get_values_lenW(LDAP *ld, LDAPMessage *entry, unsigned short *attr)
{
	char *a = to_utf8(attr);
	struct berval **vals = ldap_get_values_len(ld, entry, a);
	struct wberval **out = NULL;
	size_t n = 0, i;

	free(a);
	if (!vals)
		return NULL;
	while (vals[n])
		n++;
	if (n && (out = calloc(n + 1, sizeof *out))) {
		for (i = 0; i < n; i++) {
			/* one block per value: the struct, then its bytes */
			struct wberval *v = malloc(sizeof *v + vals[i]->bv_len);

			if (!v) {
				ldap_value_free_len(out);
				out = NULL;
				break;
			}
			v->bv_len = (uint32_t)vals[i]->bv_len;
			v->bv_val = (char *)(v + 1);
			memcpy(v->bv_val, vals[i]->bv_val, vals[i]->bv_len);
			out[i] = v;
		}
	}
	ber_bvecfree(vals);	/* what OpenLDAP's ldap_value_free_len does */
	return out;
}

unsigned int ldap_modify_ext_sW(LDAP *ld, unsigned short *dn, struct wldapmod **mods,
	void **serverctrls, void **clientctrls)
{
	LDAPMod *m = NULL, **mp = NULL;
	char *d = NULL;
	size_t n = 0, i, j, k;
	int rc = LDAP_NO_MEMORY;

	while (mods && mods[n])
		n++;
	if (!(m = calloc(n + 1, sizeof *m)) || !(mp = calloc(n + 1, sizeof *mp)))
		goto done;
	for (i = 0; i < n; i++) {
		struct wberval **wv = mods[i]->mod_bvals;

		mp[i] = &m[i];
		m[i].mod_op = (int)mods[i]->mod_op;
		if (!mods[i]->mod_type || (wv && !(m[i].mod_op & LDAP_MOD_BVALUES))) {
			rc = LDAP_PARAM_ERROR;
			goto done;
		}
		if (!(m[i].mod_type = to_utf8(mods[i]->mod_type)))
			goto done;
		if (!wv)
			continue;
		for (k = 0; wv[k]; k++)
			;
		/* one block: k+1 pointers, then k bervals pointing at the caller's bytes */
		if (!(m[i].mod_bvalues = malloc((k + 1) * sizeof(struct berval *) + k * sizeof(struct berval))))
			goto done;
		for (j = 0; j < k; j++) {
			struct berval *bv = (struct berval *)(m[i].mod_bvalues + k + 1) + j;

			bv->bv_len = wv[j]->bv_len;
			bv->bv_val = wv[j]->bv_val;
			m[i].mod_bvalues[j] = bv;
		}
		m[i].mod_bvalues[k] = NULL;
	}
	d = to_utf8(dn);
	rc = ldap_modify_ext_s(ld, d, mp, NULL, NULL);
done:
	for (i = 0; m && i < n; i++) {
		free(m[i].mod_type);
		free(m[i].mod_bvalues);
	}
	free(m);
	free(mp);
	free(d);
	return wcode(rc);
}

unsigned int ldap_delete_sW(LDAP *ld, unsigned short *dn)
{
	char *d = to_utf8(dn);
	int rc = ldap_delete_ext_s(ld, d, NULL, NULL);

	free(d);
	return wcode(rc);
}

unsigned int ldap_rename_ext_sW(LDAP *ld, unsigned short *dn, unsigned short *newrdn,
	unsigned short *newparent, int deleteoldrdn, void **serverctrls, void **clientctrls)
{
	char *d = to_utf8(dn), *r = to_utf8(newrdn), *p = to_utf8(newparent);
	int rc = ldap_rename_s(ld, d, r, p, deleteoldrdn, NULL, NULL);

	free(d);
	free(r);
	free(p);
	return wcode(rc);
}

unsigned int ldap_value_freeW(unsigned short **vals)
{
	return free_array((void **)vals);
}

unsigned short **ldap_explode_dnW(unsigned short *dn, unsigned int notypes)
{
	char *s = to_utf8(dn), *rdn;
	LDAPDN parsed = NULL;
	unsigned short **out = NULL;
	size_t n = 0, i;

	if (!s)
		return NULL;
	if (ldap_str2dn(s, &parsed, LDAP_DN_FORMAT_LDAP) == LDAP_SUCCESS) {
		while (parsed && parsed[n])
			n++;
		if ((out = calloc(n + 1, sizeof *out))) {
			for (i = 0; i < n; i++) {
				/* PRETTY keeps UTF-8 as is; UFN drops the types */
				if (ldap_rdn2str(parsed[i], &rdn, LDAP_DN_PRETTY | (notypes
						? LDAP_DN_FORMAT_UFN : LDAP_DN_FORMAT_LDAPV3)) != LDAP_SUCCESS)
					rdn = NULL;
				if (!(out[i] = to_utf16(rdn))) {
					ldap_memfree(rdn);
					ldap_value_freeW(out);
					out = NULL;
					break;
				}
				ldap_memfree(rdn);
			}
		}
		ldap_dnfree(parsed);
	}
	free(s);
	return out;
}

