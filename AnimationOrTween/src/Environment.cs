/// <summary>
/// Holds one shared instance that stores the game data folder path; the instance is created on
/// first access.
/// </summary>
public class Environment {
    #region Singleton
    private static Environment _instance;

    public string DarkSoulsDataDir; 

    public Environment () { }
    public static Environment Instance {
        get {
            if (_instance == null) {
                _instance = new Environment ();
            }

            return _instance;
        }
    }
    #endregion
}
