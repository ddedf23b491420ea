/*
 * Static settings for match mode, friend play, player gender and online id, shared across scenes
 * through the class itself.
 */
using UnityEngine;
using SocketIO;

public class AdController : MonoBehaviour
{
    public static bool SHOWADS = true;

    public static bool ISQUICKMATCH;
    public static bool WITHFRIEND;
    public static bool WITHFRIEND_ISMALE;
    public static string FRIENDNICKNAME = string.Empty;

    public static bool ISMALE =true;

    public static string ONLINE_ID = string.Empty;

    void Start()
    {
        // Keeps this object alive across scene loads.
        DontDestroyOnLoad (gameObject);
    }
}
