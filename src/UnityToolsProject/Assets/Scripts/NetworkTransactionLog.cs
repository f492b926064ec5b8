/*
 * Keeps one file per persisted network request in a network-transactions folder under Unity's
 * persistent data path, named by a numeric id, plus a persistentId file that holds the next id to
 * hand out. A static constructor scans the assembly for concrete IPersistedNetworkRequest types
 * and maps each one's persisted record type to the command type. StoreItem assigns an id,
 * serializes cmd.Save() with raksha and writes the file. DiscardItem deletes a file by request or
 * by id. LoadLog reads the files in id order, rebuilds the commands through the type map, and
 * deletes unreadable or invalid files. persistentIdsByRequest links live request objects to their
 * files, so a request must be stored or loaded through this instance before it can be discarded by
 * reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using com.torvinex.logger;

// Logging and restoring network transactions to disk
public class NetworkTransactionLog
{
    /// <summary>
    /// Filled once per process by the static constructor. The key is a persisted record type and
    /// the value is the command class to instantiate on reload.
    /// </summary>
    public readonly static Dictionary<Type, Type> commandTypeByPersistedType = new Dictionary<Type, Type>();

    public NetworkTransactionLog()
    {
        // Make our data store
        string directory = GetTransactionDirectory();
        // CreateDirectory does nothing when the folder already exists, so creating several
        // instances is harmless.
        Directory.CreateDirectory(directory);
    }

    static NetworkTransactionLog()
    {

        var persistedRequestType = typeof(IPersistedNetworkRequest);
        foreach (var candidate in typeof(NetworkManager).Assembly.GetTypes())
        {
            // Every concrete implementer is instantiated here with its parameterless constructor,
            // so each one needs such a constructor. If two command types report the same persisted
            // type, the one found later replaces the earlier entry.
            if (persistedRequestType.IsAssignableFrom(candidate) && !candidate.IsAbstract && !candidate.IsInterface)
            {
                Debug.Log("Found queuable request type: " + candidate);
                var prn = Activator.CreateInstance(candidate) as IPersistedNetworkRequest;
                var persistedType = prn.GetPersistedType();
                commandTypeByPersistedType[persistedType] = candidate;
            }
        }
    }

    /// <summary>
    /// -1 means the counter has not been read yet; the first get loads it from disk.
    /// </summary>
    private long persistentId = -1;
    private long PersistentId
    {
        get
        {
            if (persistentId == -1)
            {
                persistentId = 0;
                var filename = GetTransactionFilename("persistentId");
                if (File.Exists(filename))
                {
                    var data = File.ReadAllBytes(filename);
                    // A missing file, or one shorter than 8 bytes, leaves the counter at 0.
                    // BitConverter uses machine byte order for both reading and writing.
                    if (data.Length >= 8)
                    {
                        persistentId = BitConverter.ToInt64(data, 0);
                    }
                }
            }
            return persistentId;
        }
        set
        {
            // The file is rewritten only when the value actually changes.
            if (persistentId != value)
            {
                persistentId = value;
                var filename = GetTransactionFilename("persistentId");
                var data = BitConverter.GetBytes(persistentId);
                File.WriteAllBytes(filename, data);
            }
        }
    }

    public readonly Dictionary<IPersistedNetworkRequest, long> persistentIdsByRequest = new Dictionary<IPersistedNetworkRequest, long>();

    public void StoreItem(IPersistedNetworkRequest cmd)
    {
        long persistentIdForCommand;
        // A request that already has an id is not written again; a warning is logged instead.
        if (!persistentIdsByRequest.TryGetValue(cmd, out persistentIdForCommand))
        {
            // Post-increment means the command gets the current value and the counter advances.
            // For example, with counter 5 the file is named 5 and 6 is persisted.
            persistentIdForCommand = PersistentId++;
            persistentIdsByRequest[cmd] = persistentIdForCommand;

            var filename = GetTransactionFilename(persistentIdForCommand.ToString());
            var storageForm = cmd.Save();
            // The id is also stamped into the record, so the file's contents and its name agree.
            storageForm.id = persistentIdForCommand;
            var rakshaStorageForm = raksha.ProtoOutput.ToBytes(storageForm);
            File.WriteAllBytes(filename, rakshaStorageForm);
        }
        else
        {
            Logger.WarnCh("net", "Not storing item ", cmd, "as it already has id", persistentIdForCommand);
        }
    }

    public void DiscardItem(IPersistedNetworkRequest item)
    {
        long persistentIdForCommand;
        if (persistentIdsByRequest.TryGetValue(item, out persistentIdForCommand))
        {
            // The file is deleted first, and then the request's map entry is removed.
            DiscardItem(persistentIdForCommand);
            persistentIdsByRequest.Remove(item);
        }
        else
        {
            Logger.WarnCh("comms", "Unable to delete", item, "from transaction log, can't find id");
        }
    }

    public void DiscardItem(long id)
    {
        var filename = GetTransactionFilename(id.ToString());
        // File.Delete does not throw when the file is already gone.
        File.Delete(filename);
        Logger.InfoCh("comms", "Discarding from transaction log", filename);
    }

    public List<IPersistedNetworkRequest> LoadLog()
    {
        var dir = GetTransactionDirectory();

        var ret = new List<IPersistedNetworkRequest>();
        var allfiles = Directory.GetFiles(dir);

        var allids = new List<long>();
        foreach (var candidate in allfiles)
        {
            var filenameWithoutExtension = Path.GetFileNameWithoutExtension(candidate);
            long id;
            // Only names that parse as a long count as entries, so the persistentId counter file
            // is skipped here.
            if (long.TryParse(filenameWithoutExtension, out id))
            {
                allids.Add(id);
            }
        }

        // Ascending id order rebuilds the requests in the order they were stored.
        allids.Sort((a, b) => (int)(a - b));
        var largestId = long.MinValue;

        foreach (var id in allids)
        {
            var file = GetTransactionFilename(id.ToString());

            Type alleged = null;
            try
            {
                var bytes = File.ReadAllBytes(file);
                var loaded = raksha.ProtoInput.FromBytes<com.torvinex.pangolin.commands.BaseCommsPersistence>(bytes, null);
                // A record whose type has no command mapping is neither returned nor deleted, but
                // it still raises largestId.
                if (commandTypeByPersistedType.TryGetValue(loaded.GetType(), out alleged))
                {
                    var thatCmd = (IPersistedNetworkRequest)Activator.CreateInstance(alleged);
                    thatCmd.Load(loaded);
                    // Commands that report themselves invalid after loading are logged and their
                    // files deleted.
                    if (thatCmd.IsValid())
                    {
                        persistentIdsByRequest[thatCmd] = id;
                        ret.Add(thatCmd);
                        Logger.InfoCh("comms", "Reloaded log item ", id, "from file", file, alleged, "gc=", thatCmd.GameConfigVersion, "lc=", thatCmd.LangConfigVersion, "av=", (loaded.analyticsData != null ? loaded.analyticsData.app.version : null));
                    }
                    else
                    {
                        Logger.WarnCh("comms", "Dropping reloaded log item ", id, "from file", file, alleged, "gc=", thatCmd.GameConfigVersion, "lc=", thatCmd.LangConfigVersion, "av=", (loaded.analyticsData != null ? loaded.analyticsData.app.version : null));
                        DiscardItem(id);
                    }
                }
            }
            catch (Exception e)
            {
                // Any read, parse or load failure deletes the file and skips it, so a failed id
                // never raises largestId.
                Logger.ErrorCh("comms", "Failed to restore transaction log item", id, alleged,
                    "from file", file, e.Message, e.StackTrace);
                DiscardItem(id);
                continue;
            }
            largestId = id;
        }

        // This keeps new ids above every id on disk. For example, if the counter file is missing
        // (counter 0) and files 3 and 7 exist, the counter becomes 8.
        if (PersistentId < largestId)
        {
            PersistentId = largestId + 1;
        }

        return ret;
    }

    private static byte[] ReadAllBytes(BinaryReader reader)
    {
        const int bufferSize = 4096;
        using (var ms = new MemoryStream())
        {
            byte[] buffer = new byte[bufferSize];
            int count;
            while ((count = reader.Read(buffer, 0, buffer.Length)) != 0)
            {
                ms.Write(buffer, 0, count);
            }

            return ms.ToArray();
        }
    }

    private static string GetTransactionFilename(string filename)
    {
        return Path.Combine(GetTransactionDirectory(), filename);
    }

    private static string GetTransactionDirectory()
    {
        return Path.Combine(Application.persistentDataPath, "network-transactions");
    }

    /// <summary>
    /// Deletes every file in the folder, including the counter file. Instances created earlier keep
    /// their cached counter and id map.
    /// </summary>
    public static void WipeTransactionLog()
    {
        foreach (var file in Directory.GetFiles(GetTransactionDirectory()))
        {
            Debug.Log("Deleting " + file);
            File.Delete(file);
        }
    }
}
