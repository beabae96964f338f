/*
 * Sets the stored unlock and ad flags from the inspector toggles each time the scene starts. Any
 * value saved before is overwritten, and other scripts read these PlayerPrefs keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEditor : MonoBehaviour
{
    #region PROPERTIES
    /// <summary>
    /// Off, each of the three level keys is written as 0 at start.
    /// </summary>
    public bool accessAllLevels = false;
    /// <summary>
    /// Drives DecorationPack, which makes DecorationsView hide every decoration lock.
    /// </summary>
    public bool accessAllDecorations = false;
    /// <summary>
    /// Inverted when stored: true writes DisableAds 0.
    /// </summary>
    public bool showAd = true;
    #endregion PROPERTIES

    #region UNITY EVENTS
    private void Start()
    {
        SetAvailability_Ad();
        SetAvailability_Levels();
        SetAvailability_Decorations();
        // Runs last, but it reads only the toggles, not the keys written above.
        SetAvailability_Everything();
    }
    #endregion UNITY EVENTS

    #region METHODS
    private void SetAvailability_Ad()
    {
        if(showAd)
        {
            PlayerPrefs.SetInt("DisableAds", 0);
        }
        else
        {
            PlayerPrefs.SetInt("DisableAds", 1);
        }
    }

    private void SetAvailability_Levels()
    {
        if(accessAllLevels)
        {
            PlayerPrefs.SetInt("LevelLollipops", 1);
            PlayerPrefs.SetInt("LevelGuestMeeting",1);
            PlayerPrefs.SetInt("LevelDishWashing", 1);
        }
        else
        {
            PlayerPrefs.SetInt("LevelLollipops", 0);
            PlayerPrefs.SetInt("LevelGuestMeeting", 0);
            PlayerPrefs.SetInt("LevelDishWashing", 0);
        }
    }

    private void SetAvailability_Decorations()
    {
        if(accessAllDecorations)
        {
            PlayerPrefs.SetInt("DecorationPack", 1);
        }
        else
        {
            PlayerPrefs.SetInt("DecorationPack", 0);
        }
    }

    private void SetAvailability_Everything()
    {
        // Set to 1 only when ads are off and both the level and decoration toggles are on; any
        // other combination stores 0.
        if( !showAd &&
            accessAllLevels &&
            accessAllDecorations)
        {
            PlayerPrefs.SetInt("EverythingAvailable", 1);
        }
        else
        {
            PlayerPrefs.SetInt("EverythingAvailable", 0);
        }
    }
    #endregion METHODS
}
