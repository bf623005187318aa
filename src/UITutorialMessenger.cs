/*
 * Scene entry point for tutorial messages. Showing one plays the notification sound and passes the
 * text to the message panel; hiding starts the panel's fade-out.
 */
using UnityEngine;

public class UITutorialMessenger : UIContainer {

    public UITaskMessage message;

    SoundManager soundManager;

    #region Init

    public static UITutorialMessenger Find() {
        return FindObjectOfType<UITutorialMessenger>();
    }

    void Start() {
        soundManager = SoundManager.Find();
    }

    #endregion

    #region Messages

    public void ShowMessage(string text) {
        soundManager.PlaySound(SoundManager.Sound.Notification);
        message.Show(text);
    }

    public void HideMessage() {
        message.Hide();
    }

    #endregion
}
