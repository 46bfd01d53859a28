/*
 * Each frame blends the shared background material's colour toward the current menu's colour, at a
 * rate set by lerpSpeed and frame time.
 */
using UnityEngine;

public class MainMenu_ColorController : MonoBehaviour
{
    [SerializeField] private float lerpSpeed = 3;
    [SerializeField] private Material backgroundMat;

    private MainMenu_Controller mmc;

    void Start()
    {
        mmc = MainMenu_Controller.singleton;
    }
    void Update()
    {
        backgroundMat.color = Vector4.Lerp(backgroundMat.color, mmc.currentMenu.color, Time.deltaTime * lerpSpeed);
    }
}
