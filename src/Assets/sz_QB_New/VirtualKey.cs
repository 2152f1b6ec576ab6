/*
 * Press state of one virtual key: -1 before any press, 0 after OnDown, 2 after OnUp; repeated
 * calls in the same phase change nothing.
 */
using UnityEngine;

public class VirtualKey {
    public KeyCode kc;
    public int state = -1;

    public KeyCode GetKeyCode() {
        return kc;
    }

    public int GetState() {
        return state;
    }

    public void OnDown() {
        if (state != 0 && state != 1) {
            state = 0;
        }
    }

    public void OnUp() {
        if (state == 0 || state == 1) {
            state = 2;
        }
    }
}
