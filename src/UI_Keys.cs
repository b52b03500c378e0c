/*
 * Shows one icon per key held of currentType, polling the saved count every frame.
 */
using UnityEngine;

public class UI_Keys : MonoBehaviour {
    public CollectableKey.KeyType currentType;
    int currentCount;

    UIKeyIcon[] icons;

    private void Start() {
        icons = GetComponentsInChildren<UIKeyIcon>();
        checkKeys();
    }

    void Update() {
        checkKeys();

        if (EnvironmentMeshControl.instance) {
            // The scene's key type is read after the check, so a change shows from the next frame.
            currentType = EnvironmentMeshControl.instance.sceneKeyType;
        }
    }

    void checkKeys() {
        int count = CollectableKey.KeyCount(currentType);

        for (int i = 0; i < icons.Length; ++i) {
            // Example: with a count of 2, icons 0 and 1 show and the rest hide.
            icons[i].Show(i < count);
        }

        count = currentCount;
    }
}
