/* Stands in for the device's platform libraries behind Zalvibex.Application and Zalvibex.GPIO:
 * the Windows CE calls of coredll.dll (keybd_event, waveOutSetVolume) and the board's library
 * (GPIO pins). Mono finds it through the dllmap in Zalvibex.exe.config.
 *
 * - keybd_event types the key into the X display with XTest.
 * - waveOutSetVolume keeps the level, which waveOutGetVolume gives back.
 * - The knobs: pins 138/127 (knob A) and 140/133 (knob B) give one quadrature step per read of
 *   pin 138 or 140 until the knob reaches the position in the file knobA or knobB (a whole
 *   number, changed by stubs/knob) of the working directory.
 * - The vacuum module answers on the bit-banged I2C lines at bus address 2; its water flag is the
 *   file water (1 or 0, changed by stubs/water) of the working directory. */
#include <stdio.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

#define I2C_CLK 117
#define I2C_DATA 118

static int read_control(const char *name, int fallback)
{
    FILE *f = fopen(name, "r");
    int value = fallback;

    if (f) {
        if (fscanf(f, "%d", &value) != 1)
            value = fallback;
        fclose(f);
    }
    return value;
}

/* ---- Operating system ------------------------------------------------------------------- */

static unsigned int volume;

int waveOutSetVolume(void *device, unsigned int level)
{
    volume = level;
    return 0;
}

int waveOutGetVolume(void *device, unsigned int *level)
{
    *level = volume;
    return 0;
}

static KeySym vk_keysym(int vk)
{
    if (vk >= 'A' && vk <= 'Z')
        return XK_a + vk - 'A';
    if (vk >= '0' && vk <= '9')
        return XK_0 + vk - '0';
    if (vk >= 0x60 && vk <= 0x69)
        return XK_KP_0 + vk - 0x60;
    switch (vk) {
    case 0x0D: return XK_Return;
    case 0x08: return XK_BackSpace;
    case 0x20: return XK_space;
    case 0xA0: return XK_Shift_L;
    case 0x12: return XK_Alt_L;
    }
    return NoSymbol;
}

/* Flag 2 releases a key; without it the key is pressed and stays down until released. */
void keybd_event(unsigned char vk, unsigned char scan, int flags, int extra)
{
    static Display *display;
    KeyCode code;

    if (!display && !(display = XOpenDisplay(NULL)))
        return;
    code = XKeysymToKeycode(display, vk_keysym(vk));
    if (!code)
        return;
    if (flags & 2) {
        XTestFakeKeyEvent(display, code, False, 0);
    } else {
        XTestFakeKeyEvent(display, code, True, 0);
    }
    XFlush(display);
}

/* ---- Knobs ------------------------------------------------------------------------------ */

static int knob_base[2], knob_at[2], knob_known[2];
static const int phase_q1[4] = { 0, 1, 1, 0 }, phase_q2[4] = { 0, 0, 1, 1 };

/* line 0 is read first in each pass and moves the knob one step towards its file's position. */
static int knob_level(int knob, int line)
{
    if (line == 0) {
        int target = read_control(knob ? "knobB" : "knobA", knob_base[knob] + knob_at[knob]);

        if (!knob_known[knob]) {
            knob_base[knob] = target;
            knob_known[knob] = 1;
        }
        target -= knob_base[knob];
        if (target > knob_at[knob])
            knob_at[knob]++;
        else if (target < knob_at[knob])
            knob_at[knob]--;
    }
    return line ? phase_q2[knob_at[knob] & 3] : phase_q1[knob_at[knob] & 3];
}

/* ---- Vacuum module on the I2C lines ----------------------------------------------------- */

enum { IDLE, ADDRESS, WRITTEN, READ };

static struct {
    int scl, sda, sda_output;            /* the lines as the master set them */
    int phase, edge, byte, sda_module;
    unsigned char rx[16], tx[16];
    int rx_len, tx_index;
    int pump;
} bus = { 1, 1, 1, IDLE, 0, 0, 0, {0}, {0}, 0, 0, 0 };

static unsigned char crc8(unsigned char crc, const unsigned char *data, int length)
{
    for (int i = 0; i < length; i++) {
        crc ^= data[i];
        for (int b = 0; b < 8; b++)
            crc = crc & 0x80 ? (crc << 1) ^ 0x07 : crc << 1;
    }
    return crc;
}

/* A whole frame [command][n][data][crc] arrived; the CRC is seeded with the module address 4. */
static void vaco_frame(void)
{
    unsigned char seed = 4, *reply = bus.tx + 2;
    int n = 0;

    if (crc8(crc8(0, &seed, 1), bus.rx, bus.rx_len - 1) != bus.rx[bus.rx_len - 1])
        return;
    switch (bus.rx[0]) {
    case 0x80: reply[n++] = 4; break;
    case 0x02: bus.pump = 1; break;
    case 0x03: bus.pump = 0; break;
    case 0x82: reply[n++] = 1; reply[n++] = 0; break;
    case 0x83: memcpy(reply, "V001", 4); n = 4; break;
    case 0x84: memcpy(reply, "00000004", 8); n = 8; break;
    case 0x85: memcpy(reply, "01012020", 8); n = 8; break;
    case 0xA0:
        reply[n++] = bus.pump;
        reply[n++] = read_control("water", 0) != 0;
        break;
    }
    bus.tx[0] = bus.rx[0];
    bus.tx[1] = n;
    bus.tx[n + 2] = crc8(crc8(0, &seed, 1), bus.tx, n + 2);
}

/* One rising clock edge: eight data bits, then the acknowledge bit. */
static void vaco_clock(void)
{
    if (bus.edge < 8) {
        bus.byte = bus.byte << 1 | bus.sda;
        if (bus.phase == READ)
            bus.sda_module = bus.tx[bus.tx_index] >> (7 - bus.edge) & 1;
        bus.edge++;
        return;
    }
    if (bus.phase == ADDRESS) {
        bus.phase = bus.byte >> 1 != 2 ? IDLE : bus.byte & 1 ? READ : WRITTEN;
        if (bus.phase == WRITTEN) {
            bus.rx_len = 0;
            memset(bus.tx, 0, sizeof bus.tx);
        }
        bus.tx_index = 0;
    } else if (bus.phase == WRITTEN && bus.rx_len < (int)sizeof bus.rx) {
        bus.rx[bus.rx_len++] = bus.byte;
        if (bus.rx_len >= 3 && bus.rx_len == bus.rx[1] + 3)
            vaco_frame();
    } else if (bus.phase == READ && bus.tx_index < (int)sizeof bus.tx - 1) {
        bus.tx_index++;
    }
    bus.edge = bus.byte = 0;
}

/* ---- GPIO ------------------------------------------------------------------------------- */

int GetPinLevel(int pin)
{
    switch (pin) {
    case 138: return knob_level(0, 0);
    case 127: return knob_level(0, 1);
    case 140: return knob_level(1, 0);
    case 133: return knob_level(1, 1);
    case I2C_DATA:
        if (bus.sda_output)
            return bus.sda;
        return bus.phase == READ ? bus.sda_module : 0;
    }
    return 0;
}

void SetPinLevel(int pin, int level)
{
    if (pin == I2C_DATA) {
        if (bus.scl && bus.sda && !level) {      /* start condition */
            bus.phase = ADDRESS;
            bus.edge = bus.byte = 0;
        }
        bus.sda = level;
    } else if (pin == I2C_CLK) {
        if (!bus.scl && level && bus.phase != IDLE)
            vaco_clock();
        bus.scl = level;
    }
}

void SetPinAltFn(int pin, int fn, int output)
{
    if (pin == I2C_DATA)
        bus.sda_output = output;
}
