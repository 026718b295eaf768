/*
 * Static front for one ColorSchemeData asset, loaded from Resources by name before the first scene
 * loads; every getter forwards to that asset. If no asset of that name and type exists,
 * Resources.Load returns null, and every getter then throws NullReferenceException. The instance
 * is shared by all callers and is never reloaded.
 */
namespace AT
{
    using UnityEngine;

    public static class   ColorScheme
    {
    	const string					COLOR_SCHEME_DATA_RESOURCES		= "ColorSchemeData";
    	static private ColorSchemeData	m_ColorSchemeData;

    	/// <summary>
    	/// BeforeSceneLoad runs this before any scene object's Awake, so scene scripts can read
    	/// colors from their first callback.
    	/// </summary>
    	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void   Initialize()
        {
			m_ColorSchemeData = Resources.Load<ColorSchemeData>(COLOR_SCHEME_DATA_RESOURCES);
		}

        // Getters
        static public Color		GetColor(int i_ColorID)
        {
            return (m_ColorSchemeData.GetColor(i_ColorID));
        }

        static public Color		GetSecondaryColor(int i_ColorID)
        {
            return (m_ColorSchemeData.GetSecondaryColor(i_ColorID));
        }

        static public Color		GetTeamColor(TeamID i_TeamID)
        {
            return (m_ColorSchemeData.GetTeamColor(i_TeamID));
        }

        static public Color		GetTeamSecondaryColor(TeamID i_TeamID)
        {
            return (m_ColorSchemeData.GetTeamSecondaryColor(i_TeamID));
        }

        static public Color		UIUnselectedColor { get { return ((m_ColorSchemeData as ColorSchemeData).UIUnselectedColor); } }
        /// <summary>
        /// The neutral UI color has no field of its own; it reuses the Blue team's primary color,
        /// so editing Blue also changes it.
        /// </summary>
        static public Color		UINeutralColor	  { get { return (m_ColorSchemeData.GetTeamColor(TeamID.Blue)); } }
            
        static public GlobalColors GetGlobalColor(int i_ColorID)
        {
            return (m_ColorSchemeData.GetGlobalColor(i_ColorID));
        }

        static public GlobalColors GetTeamGlobalColor(TeamID i_TeamID)
        {
            return (m_ColorSchemeData.GetTeamGlobalColor(i_TeamID));
        }
    }
}
