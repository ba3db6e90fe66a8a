/*
 * Stand-in for Windows' user32.dll, for the test run on this machine only (Mono maps user32.dll
 * to this library through the MONO_CONFIG file that tests/run-tests.sh makes). It holds only the
 * functions the tests reach: RegisterHotKey and UnregisterHotKey, which keep a table of the
 * registered shortcuts and, as Windows does, refuse a combination that is already registered.
 */
#include <stddef.h>

#define MAX_HOTKEYS 64

struct hotkey {
    void *hwnd;
    int id;
    unsigned modifiers;
    unsigned vk;
    int used;
};

static struct hotkey hotkeys[MAX_HOTKEYS];

int RegisterHotKey(void *hwnd, int id, unsigned modifiers, unsigned vk)
{
    struct hotkey *free_slot = NULL;
    for (int i = 0; i < MAX_HOTKEYS; i++) {
        if (!hotkeys[i].used) {
            if (free_slot == NULL)
                free_slot = &hotkeys[i];
        } else if (hotkeys[i].modifiers == modifiers && hotkeys[i].vk == vk) {
            return 0;
        }
    }
    if (free_slot == NULL)
        return 0;
    free_slot->hwnd = hwnd;
    free_slot->id = id;
    free_slot->modifiers = modifiers;
    free_slot->vk = vk;
    free_slot->used = 1;
    return 1;
}

int UnregisterHotKey(void *hwnd, int id)
{
    for (int i = 0; i < MAX_HOTKEYS; i++) {
        if (hotkeys[i].used && hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) {
            hotkeys[i].used = 0;
            return 1;
        }
    }
    return 0;
}
