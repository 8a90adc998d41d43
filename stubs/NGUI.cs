// Stand-in for NGUI: the two widgets that src/ uses. The start (example/) taps a button as NGUI
// would: only a shown and enabled one calls its method.
using UnityEngine;

public class UIButton : MonoBehaviour { public bool isEnabled = true; }
public class UILabel : MonoBehaviour { public string text = ""; }
