            /*
             * Saves and loads the app owner's save data as one binary file at a fixed path, with
             * each operation run as a coroutine over several frames. Two in-progress flags are
             * shared by both coroutines. A second request of the same kind while one is running is
             * answered at once with TaskIgnored. A save waits while a load is running, and a load
             * waits while a save is running. Results go to subscribers of the finished-saving and
             * finished-loading events, and the flag is cleared one frame after the event fires.
             */
            using UnityEngine;
            using System.Collections;
            using System.IO;

            namespace Platform
            {
                public class PCSaveDataTask
                {
                    private MonoBehaviour m_routineDispatcher;

                    private bool m_isLoadingInProgress;
                    private bool m_isSavingInProgress;
                    private bool m_isWaitingResult;
                    private SaveData.Result m_operationResult;
                    /// <summary>
                    /// Path of the single save file. Each save opens it with FileMode.Create so the
                    /// whole file is replaced, and each load opens it with FileMode.Open so a
                    /// missing file throws.
                    /// </summary>
                    private string m_savePath;

                    public PCSaveDataTask(MonoBehaviour aRoutineDispatcher, string aSavePath)
                    {
                        m_routineDispatcher = aRoutineDispatcher;
                        m_isSavingInProgress = false;
                        m_isLoadingInProgress = false;

                        m_savePath = aSavePath;
                    }

                    public bool IsLoadingInProgress { get { return m_isLoadingInProgress; } }
                    public bool IsSavingInProgress { get { return m_isSavingInProgress; } }

                    #region Event_Registering

                    /// <summary>
                    /// Multicast events raised exactly once per coroutine run, including runs
                    /// ignored as duplicates; with no subscribers the result is simply dropped.
                    /// </summary>
                    private event PlatformEnvironment.OnSaveDataFinishedSavingEvent
                    m_finishedSavingEvt;
                    private event PlatformEnvironment.OnSaveDataFinishedLoadingEvent
                    m_finishedLoadingEvt;

                    public void RegisterFinishedSavingEvent(
                    PlatformEnvironment.OnSaveDataFinishedSavingEvent aEvt
                    )
                    {
                        m_finishedSavingEvt += aEvt;
                    }

                    public void RegisterFinishedLoadingEvent(
                    PlatformEnvironment.OnSaveDataFinishedLoadingEvent aEvt
                    )
                    {
                        m_finishedLoadingEvt += aEvt;
                    }

                    public void UnregisterFinishedSavingEvent(
                    PlatformEnvironment.OnSaveDataFinishedSavingEvent aEvt
                    )
                    {
                        m_finishedSavingEvt -= aEvt;
                    }

                    public void UnregisterFinishedLoadingEvent(
                    PlatformEnvironment.OnSaveDataFinishedLoadingEvent aEvt
                    )
                    {
                        m_finishedLoadingEvt -= aEvt;
                    }

                #endregion

                public IEnumerator RunSaveTask(IPlatformInput aUser)
                {
                    // A save already running makes this request report TaskIgnored at once,
                    // leaving the flag, the running save and the file untouched.
                    if (IsSavingInProgress)
                    {
                        if (m_finishedSavingEvt != null)
                        {
                            m_finishedSavingEvt(aUser, SaveData.Result.TaskIgnored);
                        }

                        yield break;
                    }
                    // Set before waiting, so a load that starts afterwards waits for this save to
                    // finish.
                    m_isSavingInProgress = true;

                    while (IsLoadingInProgress)
                    {
                        yield return null;
                    }

                    yield return null;

                    SaveData saveData = PlatformEnvironment.GetAppOwnerSaveData();

                    // The JSON text of the live save data is turned into bytes with the flag
                    // false, and the load path passes the same false to SaveData.FromBinaryData.
                    byte[] lCryptedData =
                    SaveData.ToBinaryData(saveData.ToJsonData(), false);

                    // TrySaveFile turns any exception into GenericError, so the event below fires
                    // with a result even when the write fails.
                    SaveData.Result lResult = TrySaveFile(lCryptedData);

                    if (m_finishedSavingEvt != null)
                    {
                        m_finishedSavingEvt(aUser, lResult);
                    }

                    // The flag stays set for one frame after subscribers are notified, so a save
                    // requested from inside a handler gets TaskIgnored.
                    yield return null;

                    m_isSavingInProgress = false;
                }

                public IEnumerator RunLoadTask(IPlatformInput aUser)
                {
                    // Same duplicate rule as saving: a second load while one runs reports
                    // TaskIgnored and leaves the running load alone.
                    if (IsLoadingInProgress)
                    {
                        if (m_finishedLoadingEvt != null)
                        {
                            m_finishedLoadingEvt(aUser, SaveData.Result.TaskIgnored);
                        }

                        yield break;
                    }
                    m_isLoadingInProgress = true;

                    while (IsSavingInProgress)
                    {
                        yield return null;
                    }

                    yield return null;

                    byte[] lLoadCryptedData = null;

                    //Attempt to load a previous file
                    SaveData.Result lResult = TryLoadFile(out lLoadCryptedData);

                    // Only a successful read is parsed; GenericError is passed straight to the
                    // event.
                    if (lResult == SaveData.Result.Success)
                    {
                        if (lLoadCryptedData != null)
                        {
                            string lLoadedRawData = SaveData.FromBinaryData(
                            lLoadCryptedData,
                            false
                            );

                            // The text is first parsed into a throwaway SaveData, so a file that
                            // fails parsing or validation is reported as Corrupted without
                            // touching the app owner's live data.
                            SaveData saveData = new SaveData("0");

                            if (lLoadedRawData == null ||
                            !saveData.ParseJsonData(lLoadedRawData) ||
                            !saveData.ValidateData())
                            {
                                lResult = SaveData.Result.Corrupted;
                            }
                            else
                            {
                                // Once the throwaway copy passes, the same text is parsed into the
                                // live save data and validated again, reporting Corrupted if that
                                // second check fails.
                                saveData = PlatformEnvironment.GetAppOwnerSaveData();

                                saveData.ParseJsonData(lLoadedRawData);

                                if (!saveData.ValidateData())
                                {
                                    lResult = SaveData.Result.Corrupted;
                                }
                            }
                        }
                    }
                    else if (lResult == SaveData.Result.NotMounted)
                    {
                        // A missing file (NotMounted) is reported as Success, so a first run with
                        // no save file is not an error and the live data keeps its current values.
                        lResult = SaveData.Result.Success;
                    }

                    //The task is finished
                    if (m_finishedLoadingEvt != null)
                    {
                        m_finishedLoadingEvt(aUser, lResult);
                    }

                    yield return null;

                    // Cleared one frame after the event, so a load requested from a handler gets
                    // TaskIgnored.
                    m_isLoadingInProgress = false;
                }

                /// <summary>
                /// Writes the bytes over any existing file; any exception is logged and returned as
                /// GenericError, never thrown.
                /// </summary>
                private SaveData.Result TrySaveFile(byte[] aData)
                {
                    SaveData.Result lResult = SaveData.Result.Success;

                    try
                    {
                        using (BinaryWriter fileWriter = new BinaryWriter(
                        File.Open(m_savePath, FileMode.Create)))
                        {
                            fileWriter.Write(aData);
                        }
                    }
                    catch (System.Exception exc)
                    {
                        Debug.LogError(exc + " " + exc.Message + " ");
                        lResult = SaveData.Result.GenericError;
                    }

                    return lResult;
                }

                /// <summary>
                /// Reads the whole file into memory through a 4096-byte buffer until Read returns
                /// 0. Returns Success with the bytes, NotMounted when the file is missing, or
                /// GenericError otherwise, with aData null on every failure.
                /// </summary>
                private SaveData.Result TryLoadFile(out byte[] aData)
                {
                    SaveData.Result lResult = SaveData.Result.Success;
                    try
                    {
                        using (BinaryReader fileReader = new BinaryReader(
                        File.Open(m_savePath, FileMode.Open)))
                        {
                            using (var ms = new MemoryStream())
                            {
                                byte[] buffer = new byte[4096];
                                int count;

                                while ((count = fileReader.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    ms.Write(buffer, 0, count);
                                }

                                aData = ms.ToArray();
                            }
                        }
                    }
                    catch (System.Exception exc)
                    {
                        // Only FileNotFoundException counts as missing here; for example a
                        // DirectoryNotFoundException for a missing folder falls to the last branch
                        // and becomes GenericError.
                        if ((exc is FileNotFoundException))
                        {
                            lResult = SaveData.Result.NotMounted;
                        }
                        #pragma warning disable
                        else if (exc is System.IO.IsolatedStorage.IsolatedStorageException)
                        {
                            //	This exception is throw on Flash Player in case file is not on the server
                            if (exc.Message.ToLower().StartsWith(
                            "Could not find file".ToLower()
                            ))
                            {
                                // An IsolatedStorageException whose message starts with "could not
                                // find file", compared in lower case, is treated as a missing
                                // file; any other such exception becomes GenericError without
                                // being logged.
                                lResult = SaveData.Result.NotMounted;
                            }
                            else
                            {
                                lResult = SaveData.Result.GenericError;
                            }
                        }
                        #pragma warning restore
                        else
                        {
                            Debug.LogError(exc + " " + exc.Message + " ");
                            lResult = SaveData.Result.GenericError;
                        }

                        // Assigned in the catch because an out parameter must be set on every
                        // path, including when the exception came partway through reading.
                        aData = null;
                    }

                    return lResult;
                }
            }
        }
