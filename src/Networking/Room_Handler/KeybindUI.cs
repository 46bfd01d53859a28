using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;

public class KeybindUI : MonoBehaviour
{
    public TMP_Text txt; //For modfiying the rebind button text entirely
    public InputActionReference actionRef;
    public bool isNegativeBinding;
    /// <summary>
    /// The text comes from the action reference, so entries differing only in isNegativeBinding
    /// return the same string.
    /// </summary>
    public override string ToString()
    {
        return actionRef.ToString();
    }
}
