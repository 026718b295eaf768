/*
 * A Photon network object that keeps one player's character-selection choices in step across
 * clients: character, color scheme, the customizing and ready flags, set and alternate color.
 * Spawn values arrive in OnPhotonInstantiate, which then starts a coroutine that waits for the
 * character-selection window and binds the matching PlayerJoin view. The owner writes the six
 * values on each serialization tick. Remote copies compare each received value with the stored one
 * and, from the second packet on, call the matching On... handler, which stores it and forwards it
 * to the bound view if there is one. Local Select/Set methods run the same handlers only when the
 * value actually changes.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;

public class PlayerJoin_Online : MonoBehaviourPun, IPunObservable, IPunInstantiateMagicCallback
{
    private const string FORCE_COLOR = "ForceColor";
    /// <summary>
    /// Stays false until the first packet has been read, so that read only stores values and calls
    /// no change handlers.
    /// </summary>
    private bool m_IsInit;
    private bool m_IsCustomizing;
    private bool m_IsReady;
    private int m_PlayerID;
    private int m_CharacterID;
    private int m_ColorScheme;

    /// <summary>
    /// Stays -1 until instantiation data or a received packet sets it.
    /// </summary>
    private int m_SetID = -1;
    private int m_AlternateColorID = -1;
    /// <summary>
    /// Null until WaitSetupWindow finds it, and it may stay null, so the handlers check it before
    /// forwarding.
    /// </summary>
    private PlayerJoin m_PlayerJoin;

    public bool IsMine { get { return photonView.IsMine; } }
    public bool IsCustomizing { get { return m_IsCustomizing; } }
    public bool IsReady { get { return m_IsReady; } }
    public int PlayerID { get { return m_PlayerID; } }
    public int CharacterID { get { return m_CharacterID; } }
    public int ColorScheme { get { return m_ColorScheme; } }
    public int SetID { get { return m_SetID; } }
    public int AlternateColorID { get { return m_AlternateColorID; } }

    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Expected layout: 0 player id, 1 online id of the intended owner, 2 character, 3 color
        // scheme, 4 ready flag, 5 set, 6 alternate color. A wrong type or a shorter array makes
        // these casts throw.
        object[] obj = photonView.InstantiationData;
        m_PlayerID = (int)obj[0];
        // The client whose OnlineID matches entry 1 requests ownership, which makes it the writer
        // in OnPhotonSerializeView.
        if ((int)obj[1] == OnlineManager.OnlineID) photonView.RequestOwnership();

        m_CharacterID = (int)obj[2];
        m_ColorScheme = (int)obj[3];
        m_IsReady = (bool)obj[4];
        m_SetID = (int)obj[5];
        m_AlternateColorID = (int)obj[6];

        StartCoroutine(WaitSetupWindow());
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The write order must match the read order in the else branch exactly; a new field has to
        // be added at the same position in both branches.
        if (stream.IsWriting)
        {
            // Send Information
            stream.SendNext(m_CharacterID);
            stream.SendNext(m_ColorScheme);
            stream.SendNext(m_IsCustomizing);
            stream.SendNext(m_IsReady);
            stream.SendNext(m_SetID);
            stream.SendNext(m_AlternateColorID);
        }
        else
        {
            // Get Information
            int charID = (int)stream.ReceiveNext();
            if (charID != m_CharacterID)
            {
                // On the first packet m_IsInit is still false, so only the field is updated and
                // the view is not notified.
                if (m_IsInit) OnCharacterChanged(charID);
                m_CharacterID = charID;
            }

            int colorID = (int)stream.ReceiveNext();
            if (colorID != m_ColorScheme)
            {
                if (m_IsInit) OnColorChanged(colorID);
                m_ColorScheme = colorID;
            }

            bool customizing = (bool)stream.ReceiveNext();
            if (customizing != m_IsCustomizing)
            {
                if (m_IsInit) OnCustomization(customizing);
                m_IsCustomizing = customizing;
            }

            bool readyState = (bool)stream.ReceiveNext();
            if (readyState != m_IsReady)
            {
                if (m_IsInit) OnReady(readyState);
                m_IsReady = readyState;
            }

            int setID = (int)stream.ReceiveNext();
            if (setID != m_SetID)
            {
                if (m_IsInit) OnSetChanged(setID);
                m_SetID = setID;
            }

            int altColorID = (int)stream.ReceiveNext();
            if (altColorID != m_AlternateColorID)
            {
                if (m_IsInit) OnAlternateColorChanged(altColorID);
                m_AlternateColorID = altColorID;
            }

            // Set after a full read so that later differences trigger the handlers.
            m_IsInit = true;
        }
    }

    public void SelectNextCharacter(SpawnData i_Data, bool i_GetNext)
    {
        int oldCharID = m_CharacterID;
        // The neighbour is found from i_Data rather than from m_CharacterID, and its index becomes
        // the new character id.
        SpawnData data = i_GetNext ? CharacterSelector.GetNextAvailableData(i_Data) : CharacterSelector.GetPreviousAvailableData(i_Data);
        int newCharID = CharacterSelector.GetDataIndex(data);

        if (oldCharID != newCharID)
        {
            OnCharacterChanged(newCharID);
        }
    }

    public void OnCharacterChanged(int i_CharID)
    {
        m_CharacterID = i_CharID;

        if (m_PlayerJoin != null)
        {
            m_PlayerJoin.OnCharacterChanged(-1, i_CharID);
        }
    }

    public void SelectNextColorScheme(int i_ColorScheme, bool i_GetNext)
    {
        int oldColor = m_ColorScheme;
        // Steps one slot in the chosen direction, and Wrap bounds the result to 0-7. The window
        // then searches from that slot, in the same direction, for a color that is available.
        int newColor = i_ColorScheme + (i_GetNext ? 1 : -1);
        newColor = newColor.Wrap(0, 7);
        newColor = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow).GetNextAvailableColor(out bool colorIsAvailable, newColor, i_GetNext);

        if (colorIsAvailable)
        {
            // If the search lands back on the current color, no change is made and the view's
            // customization is reset instead.
            if (oldColor != newColor)
            {
                OnColorChanged(newColor);
            }
            else
            {
                m_PlayerJoin.ResetCustomization();
            }
        }
    }

    public void OnColorChanged(int i_ColorID, bool i_CheckColorLock = false)
    {
        m_ColorScheme = i_ColorID;

        if (m_PlayerJoin != null)
        {
            m_PlayerJoin.OnSkinChanged(-1, i_ColorID);
        }
    }

    public void SendColorChangeToOwner(int i_ColorID, bool i_SetCustomization)
    {
        // Sent to all clients but acted on only by the owner, so another client can change the
        // color on this object and serialization then spreads the change.
        photonView.RPC(FORCE_COLOR, RpcTarget.All, i_ColorID, i_SetCustomization);
    }

    [PunRPC]
    private void ForceColor(int i_ColorID, bool i_SetCustomization)
    {
        if (!IsMine) return;

        OnColorChanged(i_ColorID);

        // Customization is switched on only after the color has been applied.
        if (i_SetCustomization) SetCustomization(true);
    }

    public void ResetCustomization()
    {
        if (m_PlayerJoin != null)
            m_PlayerJoin.ResetCustomization();
    }

    public void SetCustomization(bool i_IsCustomizing)
    {
        // The view is reconfigured only on an actual change. OnCustomization only stores the flag,
        // and that is the path remote reads use.
        if (m_IsCustomizing != i_IsCustomizing)
        {
            if (m_PlayerJoin != null)
                m_PlayerJoin.SetupOnlineCustomization(i_IsCustomizing);

            OnCustomization(i_IsCustomizing);
        }
    }

    public void OnCustomization(bool i_IsCustomizing)
    {
        m_IsCustomizing = i_IsCustomizing;
    }

    public void SetReady(bool i_IsReady)
    {
        if (m_IsReady != i_IsReady)
        {
            OnReady(i_IsReady);
        }
    }

    public void OnReady(bool i_IsReady)
    {
        m_IsReady = i_IsReady;

        if (m_PlayerJoin != null)
        {
            m_PlayerJoin.OnOnlineReady(-1, i_IsReady);
        }

        // The ready count in the window is refreshed for both local and remote ready changes.
        CharacterSelectionWindow charSelectWindow = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow);
        if (charSelectWindow != null)
        {
            charSelectWindow.UpdateOnlineReadyPlayers();
        }
    }

    public void SelectSet(int i_SetID)
    {
        if (m_SetID != i_SetID)
        {
            OnSetChanged(i_SetID);
        }
    }

    public void OnSetChanged(int i_SetID)
    {
        m_SetID = i_SetID;

        if (m_PlayerJoin != null)
        {
            m_PlayerJoin.UpdateSet(i_SetID);
        }
    }

    public void SelectAlternateColor(int i_AlternateColorID)
    {
        if (m_AlternateColorID != i_AlternateColorID)
        {
            OnAlternateColorChanged(i_AlternateColorID);
        }
    }

    public void OnAlternateColorChanged(int i_AlternateColorID)
    {
        m_AlternateColorID = i_AlternateColorID;

        if (m_PlayerJoin != null)
        {
            m_PlayerJoin.UpdateAlternateColor(i_AlternateColorID);
        }
    }

    private IEnumerator WaitSetupWindow()
    {
        CharacterSelectionWindow csw = null;

        // Polls once per frame until the window exists; if the window never opens, the coroutine
        // keeps looping.
        while (csw == null)
        {
            csw = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow);
            yield return ProjectUtils.WaitFrame;
        }

        // If no view matches m_PlayerID, m_PlayerJoin stays null and later changes only update the
        // fields.
        m_PlayerJoin = csw.GetPlayerJoinByPlayerID(m_PlayerID);

        if (m_PlayerJoin != null)
        {
            // Pushes the color received at spawn, because the view was not yet bound when that
            // value was stored.
            m_PlayerJoin.OnSkinChanged(-1, m_ColorScheme);
        }
    }
}
