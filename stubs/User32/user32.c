/*
 * Stand-in for the user32.dll functions the project calls through P/Invoke (Windows only; Mono on
 * Linux has no user32). Mono finds this library as libuser32.so beside the program.
 * Windows Forms under Mono draws through X11 and has no Win32 window messages, so there is nothing
 * to post or send: the calls do nothing and answer as Windows does when nothing is done.
 *   QuadaLor.Core.Win32: SendMessage, PostMessage (WM_SETREDRAW around bulk updates).
 *   Talon.Helper.IsTouchEnabled: GetSystemMetrics (SM_DIGITIZER = 149: 0, no touch input).
 *   Talon.Controls.SurfaceFeaturesControl: ShowWindow, SetForegroundWindow, SwitchToThisWindow,
 *   SetFocus (bringing a running character map to the front).
 */
#include <stdint.h>

intptr_t SendMessage(intptr_t hWnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }

/* Nonzero: the message was queued (there is no queue to refuse it). */
intptr_t PostMessage(intptr_t hWnd, int msg, intptr_t wParam, intptr_t lParam) { return 1; }

int32_t GetSystemMetrics(int32_t index) { return 0; }

int32_t ShowWindow(intptr_t hWnd, int32_t cmdShow) { return 0; }

int32_t SetForegroundWindow(intptr_t hWnd) { return 0; }

void SwitchToThisWindow(intptr_t hWnd, int32_t altTab) { }

intptr_t SetFocus(intptr_t hWnd) { return 0; }
