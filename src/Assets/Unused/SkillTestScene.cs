/*
 * Loads configuration, then game data, when the scene starts.
 */
using UnityEngine;

public class SkillTestScene : MonoBehaviour
{
    void Start()
    {
        Config.LoadConfig();
        DataManager.LoadData();
    }
    
}
