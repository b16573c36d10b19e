namespace NorriLix
{
    /// <summary>
    /// The database project; the secret stays empty in the shipped file.
    /// </summary>
    [System.Serializable]
    public class CloudConfig
    {
        public FirebaseConfig firebase;

        [System.Serializable]
        public class FirebaseConfig
        {
            public string projectId;
            public string secret;
        }
    }
}
