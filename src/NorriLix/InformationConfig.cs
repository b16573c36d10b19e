/*
 * An empty serializable config, so JsonUtility fills no fields into it.
 */
namespace NorriLix
{
    [System.Serializable]
    public class InformationConfig
    {
    }
}
