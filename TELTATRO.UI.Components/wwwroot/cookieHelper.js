// Cookie access for CookieHelperJsModule (FormABTester keeps its experiment version here).
export const CookieHelper = {
    writeCookie(name, value, days) {
        const expires = new Date(Date.now() + days * 24 * 60 * 60 * 1000).toUTCString();
        document.cookie = `${encodeURIComponent(name)}=${encodeURIComponent(value)}; expires=${expires}; path=/; SameSite=Lax`;
    },

    getCookieValue(name) {
        const prefix = `${encodeURIComponent(name)}=`;
        const cookie = document.cookie.split('; ').find(c => c.startsWith(prefix));
        return cookie === undefined ? null : decodeURIComponent(cookie.substring(prefix.length));
    },

    deleteCookie(name) {
        document.cookie = `${encodeURIComponent(name)}=; expires=Thu, 01 Jan 1970 00:00:00 GMT; path=/; SameSite=Lax`;
    }
};
