using System;
using System.IO;
using System.Linq;
using ELVAZO.NetworkClient.Model;

namespace ELVAZO.NetworkClient
{
    public interface INetworkClientResourceProvider
    {
        /// <summary>
        /// Initializes the manager
        /// </summary>
        void SetupManager();

        /// <summary>
        /// Cleanup for the manager
        /// </summary>
        void DestroyManager();

        /// <summary>
        /// Registers this application in the communication layer, must be called before anything else
        /// </summary>
        /// <param name="sessionData">The parsed commandline</param>
        /// <param name="hidden">true to hide this application from language switching, etc. </param>
        bool RegisterInstance(SessionData sessionData, bool hidden);


        /// <summary>
        /// Parses the command line and returns a set of useful session data
        /// </summary>
        /// <param name="commandLine">command line string</param>
        /// <returns></returns>
        SessionData ParseCommandLine(string commandLine);

        /// <summary>
        /// Reads the "known" login information
        /// </summary>
        /// <returns>A filled initialized login information instance</returns>
        LoginInformation AssembleLoginInformation();

        /// <summary>
        /// Stores the login information in the (or another) process for other modules
        /// </summary>
        /// <param name="loginInformation">A login information instance</param>
        void SaveLoginInformation(LoginInformation loginInformation);

        /// <summary>
        /// Reads the presentation configuration from previously connected application
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <returns>Initialized configuration object, null when some errors occurred</returns>
        ConfigPresentation VB6ReadPresentationConfiguration(SessionData sessionData);

        /// <summary>
        /// Saves the given presentation configuration to diasclient.exe (even vb6?)
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="presentationConfig">configuration object</param>
        void VB6WritePresentationConfig(SessionData sessionData, ConfigPresentation presentationConfig);

        /// <summary>
        /// Reads the presentation mask from previously connected application
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <returns>Initialized configuration object, null when some errors occurred</returns>
        ConfigPresentationMask VB6ReadMaskPresentationConfig(SessionData sessionData);

        /// <summary>
        /// Saves the given presentation mask configuration to diasclient.exe (even vb6?)
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="maskPresentationConfig">configuration object</param>
        void VB6WriteMaskPresentationConfig(SessionData sessionData, ConfigPresentationMask maskPresentationConfig);
        
        /// <summary>
        /// Reads the presentation menu mask from previously connected application
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <returns>Initialized configuration object, null when some errors occurred</returns>
        ConfigPresentationMask VB6ReadMenuMaskPresentationConfig(SessionData sessionData);

        /// <summary>
        /// Saves the given presentation menu mask configuration to diasclient.exe (even vb6?)
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="menuMaskPresentationConfig">configuration object</param>
        void VB6WriteMenuMaskPresentationConfig(SessionData sessionData, ConfigPresentationMask menuMaskPresentationConfig);
        

        /// <summary>
        /// Returns the requested menu file.
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <returns>The menu file</returns>
        Menufile GetMenuFile(SessionData sessionData);

        /// <summary>
        /// Replaces a variable delimited by tokens like [MOD_USER:SESSION_NUMBER] (or eq to [WPS:SETTINGS]) with defined content in source string.
        ///  "SESSION_NUMBER" is one of
        /// - Session
        /// - User
        /// - Group
        /// - Version
        /// - Allocation count of client version (Name:VALUE)
        /// - GROUP
        /// - Function
        /// - File
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="sourceString">A string with or without delimited var names</param>
        /// <returns>String with replaced vars.</returns>
        string ReplaceVariables(SessionData sessionData, string sourceString);

        /// <summary>
        /// Starts the command with the given arguments
        /// Multiple command lines may be started at the same time if possible
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="command">command to execute</param>
        void ExecuteCommand(SessionData sessionData, string command);

        /// <summary>
        /// Creates a new temporary working directory
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <returns>The FQ path name</returns>
        string CreateTempWorkingDir(SessionData sessionData);
        
        /// <summary>
        /// Loads a previously cached file from the cache
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="name">name of file</param>
        /// <param name="length">Length if you know this beforehand, -1 if not</param>
        /// <returns>The file data</returns>
        byte[] LoadFileFromCache(SessionData sessionData, String name, int length);

        /// <summary>
        /// Loads an ANSI string back from a cached file.
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="name">name of file</param>
        /// <returns>array of strings of length 2</returns>
        String[] LoadStringFromCache(SessionData sessionData, string name);

        /// <summary>
        /// Loads a stream from a cached file. The stream has to be disposed by the caller.
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="name">name of file</param>
        /// <returns>stream from the file</returns>
        Stream LoadStreamFromCache(SessionData sessionData, String name);

        /// <summary>
        /// Reads the modification time of the cache file from its metadata
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="name">name of file</param>
        /// <returns>previously stored timestamp or null if none is stored</returns>
        DateTime? LoadModifiedTimeFromCacheFile(SessionData sessionData, string name);

        /// <summary>
        /// Stores data in cache as a cached file. Throws exception if writing fails.
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="name">name of file</param>
        /// <param name="data">Data to write</param>
        /// <param name="modifiedDate">File modification date, use null to keep the file's old date</param>
        void SaveFileToCache(SessionData sessionData, string name, byte[] data, DateTime? modifiedDate);

        /// <summary>
        /// Fetches a boolean array from cache of SessionData.MAX_CHARS length
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <returns>Boolean mask fetched from cache or null</returns>
        bool[] LoadInvalidCharSetMask(SessionData sessionData);

        /// <summary>
        /// Stores the inalidCharSet mask
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="invalidChars">The mask, length SessionData.MAX_CHARS</param>
        void SaveInvalidCharSetMask(SessionData sessionData, bool[] invalidChars);

        /// <summary>
        /// Retrieves the policy from the communications layer
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <returns>Array of Strings[length,content],...</returns>
        String[] ReadPolicy(SessionData sessionData);

        /// <summary>
        /// Writes a policy to the communications layer.
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="policy">Array of Strings[length,content],...</param>
        void WritePolicy(SessionData sessionData, String[] policy);

        /// <summary>
        /// Loads a file from the local file system.
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns>File contents</returns>
        byte[] LoadLocalFile(string path);
        
        /// <summary>
        /// Saves the given data to a file on the local file system, overwrites existing files.
        /// Creates all neccessary folders.
        /// </summary>
        /// <param name="path">Path of file</param>
        /// <param name="data">Data to write</param>
        void SaveLocalFile(string path, byte[] data);

        /// <summary>
        /// Loads a stream from a file on the local file system. The stream has to be disposed by the caller.
        /// </summary>
        /// <param name="path">Path of file</param>
        /// <returns>stream of requested file</returns>
        Stream LoadLocalFileStream(string path);

        /// <summary>
        /// Loads a web resource asynchronously. The asynchronous caller will be informed via resource class object.
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="name">name of resource</param>
        /// <param name="source">source path</param>
        /// <param name="resource">IAsyncResource instance corresponding to current request</param>
        void LoadWebResourceAsync(SessionData sessionData, string name, string source, IAsyncResource resource);

        /// <summary>
        /// Loads a web resource synchronously. If source is null, the contents of the resource have to be filled by a web resource channel.
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="name">name of resource</param>
        /// <param name="source">source path</param>
        /// <returns>Content requested</returns>
        byte[] LoadWebResourceSync(SessionData sessionData, string name, string source);

        /// <summary>
        /// Loads a web resource synchronously from an IAsyncResource instance. If source is null, the contents of the resource have to be filled by a web resource channel.
        /// </summary>
        /// <param name="sessionData">session data to use</param>
        /// <param name="resource">IAsyncResource instance corresponding to current request</param>
        void LoadWebResourceSync(SessionData sessionData, IAsyncResource resource);

        /// <summary>
        /// Gets a temporary file name on the local file system
        /// </summary>
        /// <returns>The requested filename</returns>
        string GetTempFile();
    }
}
