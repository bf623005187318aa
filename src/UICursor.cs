using UnityEngine;

/// <summary>
/// Selection mark of a platform, shown while the platform is selected.
/// </summary>
public class UICursor : UIElement {

}
