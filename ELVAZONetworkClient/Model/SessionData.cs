using System;
using System.Collections.Generic;
using ELVAZO.NetworkClient.Model.Enums;


namespace ELVAZO.NetworkClient.Model
{

  /// <summary>
  /// Login, server and session state for one client session, including the screens currently shown.
  /// </summary>
  [Serializable]
  public class SessionData
  {
    public ConfigClient ConfigClient { get; set; }

    public bool LoginFirstSignon { get; set; }
    public string LoginConfig { get; set; }
    public string LoginUserId { get; set; }
    public string LoginPassword { get; set; }


    /// <summary>
    /// Id of the ELVAZO program to be started on comfirmation of login
    /// </summary>
    public string LoginProgram { get; set; }

    public string LoginFkt { get; set; }

    /// <summary>
    /// Id of the ELVAZO program funvtion to be started on confirmation of login
    /// </summary>
    public string LoginLsf { get; set; }
    public string LoginRes { get; set; }
    public string LoginIdx { get; set; }
    public string LoginLicenseKey { get; set; }
    public bool LoginSingleSignOn { get; set; }

    public MaskFile LoginNcm { get; set; }

    public string ExtendedIndex { get; set; }

    public bool LoginAlwaysPrompt { get; set; }

    public bool LoginManual { get; set; }


    public ServerFeature ServerFeatures { get; set; }

    public string SessionToken { get; set; }

    /// <summary>
    /// Version of the Client required by the server (might be higher than the client actually is)
    /// </summary>
    public Version SessionRequiredVersionClient { get; set; }

    /// <summary>
    /// Version of the Database, the server is connected to
    /// </summary>
    public string SessionVersionDatabase { get; set; }

    public decimal SessionVersionElvazo { get; set; }

    public MenufileVersion SessionVersionMenu { get; set; }
    public string SessionLibrary { get; set; }
    public string SessionBuchhaltung { get; set; }
    public string SessionDescription { get; set; }
    public string SessionProjekt { get; set; }

    public DateTime SessionServerTime { get; set; }

    public string SessionJobNumber { get; set; }

    public List<ScreenStructure> Screens { get; set; }

    public ScreenMessage Message { get; set; }

    public ScreenStatus Status { get; set; }

    public bool Terminating { get; set; }

    /// <summary>
    /// Id of the terminating programms user context
    /// </summary>
    public string TerminatingUBIDX { get; set; }

    public string Command { get; set; }


    /// <summary>
    /// This variable is a kind of "params" parameter for ContractDirect.NotifySessionData(). It can be set by the server to request the client to perform an action only when it receives the session data
    /// next time or when it earlier receives a SessionData instance in ContractDirect.NotifySessionData()
    /// </summary>
    public string DelayedDownload { get; set; }
    public DelayedDownloadAction DelayedDownloadAction { get; set; }

    /// <summary>
    /// Can by used to upload a PC file from the server to a PC client
    /// </summary>
    public string FileDownloadData { get; set; }

    public List<string> Policy { get; set; }

    public bool IsMultimediaFolderCleared { get; set; }

    public string ExternalServerApplicationReturnValue { get; set; }

    /// <summary>
    /// ConfigClient must be set before reading, or this throws.
    /// </summary>
    public string HttpProtokoll
    {
      get
      {
        return this.ConfigClient.UseSsl ? "https://" : "http://";
      }
    }

    public bool SessSSLUsed { get; set; }

    public string SessSSLCert { get; set; }

    public string SessSSLIssuer { get; set; }

    public string SessSSLCipher { get; set; }

    public string SessSSLProtocol { get; set; }

    public int SymetricSendKeyPos { get; set; }

    public byte SymetricSendLastChar { get; set; }

    public int SymetricReceiveKeyPos { get; set; }

    public byte SymetricReceiveLastChar { get; set; }

    public string SymetricKey { get; set; }

    public VisualStyle DefaultStyle { get; set; }


    /// <summary>
    /// A new session counts as a first sign-on and starts with no screens.
    /// </summary>
    public SessionData()
    {
      this.DefaultStyle = VisualStyle.Default;
      Screens = new List<ScreenStructure>();
      LoginFirstSignon = true;
    }

    /// <summary>
    /// Works bit by bit on the feature flags, so it is true only when every bit in serverFeature is
    /// set.
    /// </summary>
    public bool IsFeatureSupported(ServerFeature serverFeature)
    {
      return this.ServerFeatures.HasFlag(serverFeature);
    }

    /// <summary>
    /// Copies the login details into a SessionInfo. The session token is passed only without single
    /// sign-on.
    /// </summary>
    public SessionInfo GenerateSessionInfo()
    {
      SessionInfo info = new SessionInfo
      {
        ConfigClient = this.ConfigClient,
        LoginUserId = this.LoginUserId,
        LoginPassword = this.LoginPassword,
        LoginSingleSignOn = this.LoginSingleSignOn
      };
      if (!this.LoginSingleSignOn)
      {
        info.SessionToken = this.SessionToken;
      }
      info.ServerFeatures = (long)this.ServerFeatures;

      return info;
    }


  }
}
