/*
 * Holds one set of user settings: field of view, sensitivity, volume and last player class, filled
 * by the constructor.
 */
using UnityEngine;

public class UserSettings_Values
{
    public float fieldOfView;
    public int sensitivity;
    public float gameVolume;
    public int playerClass;
    public UserSettings_Values(float fov, int sens, float volume, int lastClass)
    {
        fieldOfView = fov;
        sensitivity = sens;
        gameVolume = volume;

        playerClass = lastClass;
    }
}
