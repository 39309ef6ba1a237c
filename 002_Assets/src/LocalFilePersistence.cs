/*
 * Persists the user on the device by rotating saves across three data files, with an occasional
 * verified Backup.dat copy and a small plaintext Mini.dat holding credits and experience. SaveUser
 * writes the file picked by user.SaveCycle and then advances the cycle, so a save does not
 * overwrite the file written just before it. LoadUser walks a chain of fallbacks: the rotating
 * files twice, then the backup, then a brand-new User, and each user it hands back passes through
 * MiniLoad first. The counters live on the instance, so they start from zero whenever a new
 * LocalFilePersistence is created.
 */
using Engine;
using Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Used to persist user data to the local device as a file.
/// There are limitations to this approach as the user can clear the
/// application's data cache which will result in a loss of user data.
/// </summary>
public class LocalFilePersistence : IPersistence
{
    /// <summary>
    /// Indexed by user.SaveCycle, which the modulo 3 update in SaveUser keeps in 0..2, so the
    /// rotation assumes these three entries in this order.
    /// </summary>
    public static List<string> DATA_FILES = new List<string>{
        "User4.dat",
        "User5.dat",
        "User6.dat",
    };
    public static string BACKUP_DATA_FILE = "Backup.dat";
    public static string MINI_DATA_FILE = "Mini.dat";

    /// <summary>
    /// Successful saves since the last backup; compared against 100 and 150 in SaveUser.
    /// </summary>
    private int saveCount = 0;
    /// <summary>
    /// Limits error logging and stats reporting to the first three save failures of this instance.
    /// </summary>
    private int saveFailReports = 0;
    /// <summary>
    /// Running count of failed backup attempts, sent along with each failure event.
    /// </summary>
    private int failCommits = 0;

    public LocalFilePersistence()
    {
    }

    public void SaveUser(User user, Action onComplete)
    {
        // A null user is skipped, but onComplete is still invoked so the caller gets its callback.
        if (user == null)
        {
            if (onComplete != null) { onComplete(); }
            return;
        }

        // this must be called to ready the user data for the save
        user.PrepForSave();

        try
        {
            // Writes the file for the current SaveCycle and then advances the cycle: cycle 2
            // writes User6.dat and wraps to 0, so the next save targets User4.dat.
            UnitySerializer.SerializeToFile(user, GetSaveFile(user));
            saveCount++;
            user.SaveCycle = (user.SaveCycle + 1) % 3;

            // After more than 100 saves, a backup is attempted on every save until one succeeds.
            // If none does, the counter resets once it passes 150, so failures from save 101 keep
            // retrying through save 151.
            if (saveCount > 100)
            {
                if(BackupSave(user))
                {
                    saveCount = 0;
                }
                else
                {
                    if(saveCount > 150)
                    {
                        saveCount = 0;
                    }
                }
            }

            // Runs only if the full save above did not throw, since it shares the same try block.
            MiniSave(user);
        }
        catch (System.Exception e)
        {
            // Later failures are swallowed without any log or event, and onComplete below runs
            // either way.
            if (saveFailReports < 3)
            {
                saveFailReports++;
                Debug.LogError("SaveUser internal exception: " + e.ToString());
                
                StatsManager.Instance.QuickEvent("Blob_Save_Failed", true);
            }

        }

        if (onComplete != null) { onComplete(); }
    }

    public void LoadUser(Action<User> onComplete)
    {

        User user = null;

        try
        {
            // Turns serializer verbosity on and leaves it set; nothing in this class turns it off
            // again.
            UnitySerializer.Verbose = true;
            user = UnitySerializer.DeserializeFromFiles<User>(DATA_FILES);
            MiniLoad(user);
            onComplete(user);
            return;
        }
        catch (System.Exception e)
        {
            Debug.LogError("LoadUser internal exception: " + e.ToString());
			StatsManager.Instance.QuickEvent("Blob_Load_Failed", true);
        }

        // Repeats the same read once more and reports its failure under its own event name.
        try
        {
            user = UnitySerializer.DeserializeFromFiles<User>(DATA_FILES);
            MiniLoad(user);
            onComplete(user);
            return;
        }
        catch (System.Exception e)
        {
            Debug.LogError("LoadUser retry internal exception: " + e.ToString());
            StatsManager.Instance.QuickEvent("Blob_Load_Retry_Failed", true);
        }


        // fall back to the backup file, reporting its success or failure separately
        try
        {
            // A null backup with no exception falls straight through to the fresh user below,
            // without any event.
            user = UnitySerializer.DeserializeFromFile<User>(BACKUP_DATA_FILE);
            if(user != null)
            {
                StatsManager.Instance.QuickEvent("Blob_Load_Backup_Success", true);
                MiniLoad(user);
                onComplete(user);
                return;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("LoadUser backup exception: " + e.ToString());
            StatsManager.Instance.QuickEvent("Blob_Load_Backup_Failed", true);
        }


        try
        {
            // Last resort is a new User, which MiniLoad may still raise to the credits and
            // experience stored in Mini.dat.
            user = new User();

            MiniLoad(user);

            onComplete(user);
            return;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Miniload backup exception: " + e.ToString());
            StatsManager.Instance.QuickEvent("Blob_Load_Backup_Failed", true);
        }


        // if we are here we have completely failed to retrieve the player's data
        throw new Exception("User Load Failed");
    }

    private string GetSaveFile(User user)
    {
        // Same name as DATA_FILES[0]; used only when user is null.
        string result = "User4.dat";
        if(user != null)
        {
            result = DATA_FILES[user.SaveCycle];
        }
        return result;
    }

    private void MiniSave(User user)
    {
        if(user != null)
        {
            // Written as credits then experience, for example "5000,1200". MiniLoad parses both
            // with Convert.ToInt64, so a value written with a fractional part fails that parse and
            // MiniLoad leaves the user unchanged.
            string contents = user.Credits + "," + user.Exp;
            File.WriteAllText(Application.persistentDataPath + "/" + MINI_DATA_FILE, contents);
        }
        
    }

    private bool BackupSave(User user)
    {
        bool result = false;

        string failType = string.Empty;
        try
        {
            // Picks the file SaveUser just wrote, because SaveCycle was already advanced: writing
            // User5.dat moves the cycle to 2, and (2 + 2) % 3 = 1 selects User5.dat again.
            string source = DATA_FILES[(user.SaveCycle + 2) % 3];
            
            // Reads the file back, so only data that deserializes to a non-null user is copied
            // over Backup.dat.
            User deserializedUser = UnitySerializer.DeserializeFromFile<User>(source);
            if ( deserializedUser != null)
            {
                UnitySerializer.CopySerializedFile(source, BACKUP_DATA_FILE);
                result = true;
            }
            else
            {
                failType = "NullData";
                StatsManager.Instance.ForceUpload();
            }
        }
        catch (Exception)
        {
            failType = "Exception";
        }

        // Every failure increments failCommits and logs it with failType "NullData" or
        // "Exception".
        if(result == false)
        {
            failCommits++;
            var eventData = new Dictionary<string, object>();
            eventData.Add("count", failCommits.ToString());
            eventData.Add("failType", failType);
            StatsManager.Instance.LogEvent("Blob_Backup_Save_Failed", eventData);
        }

        return result;
    }

    /// <summary>
    /// Miniload the loads the last character's credits via a plaintext file instead of the larger overall save data.
    /// </summary>
    /// <param name="user"></param> The user object loaded by the bigger save
    private void MiniLoad(User user)
    {
        try
        {
            if (user != null && File.Exists(Application.persistentDataPath + "/" + MINI_DATA_FILE))
            {
                string contents = File.ReadAllText(Application.persistentDataPath + "/" + MINI_DATA_FILE);
                string[] splitString = contents.Split(',');
                if(splitString.Length == 2)
                {
                    // Both fields are parsed as integers and held as doubles. A parse error, or
                    // any other exception below, is swallowed by the empty catch, and the user
                    // stays as loaded.
                    double stringCredits = Convert.ToInt64(splitString[0]);
                    double oldExp = Convert.ToInt64(splitString[1]);
                    // We only want to modify the user's player state by miniload if the success level is low enough that a player has experienced a wipe. 
                    if (oldExp > user.Exp && user.Level.LevelNum < GameConfig.Instance.HighestLevel().LevelNum)
                    {
                        // Looks up the level after the current one; if none matches, Find returns
                        // null and the next line throws into the catch.
                        var level = GameConfig.Instance.Levels.Find(l => (l.LevelNum == (user.Level.LevelNum + 1)));

                        // Restores only when the stored experience is ahead by less than one
                        // level's span and the stored credits are higher by less than 1,000,000.
                        // With levels 5 and 6 requiring 1000 and 1500, user exp 1100 and stored
                        // 1400 give a gap of 300, under 500. Credits of 7000 against a stored 8000
                        // give a delta of 1000, so both values are restored.
                        double difToNext = level.RequiredExp - user.Level.RequiredExp;
                        double expDif = oldExp - user.Exp;

                        if (expDif < difToNext)
                        {
                            double credDif = stringCredits - user.Credits;

                            if (credDif < 1000000 && credDif > 0)
                            {
                                user.Credits = stringCredits;
                                user.Exp = oldExp;
                                StatsManager.Instance.LogEvent("LoadFromMiniData", new Dictionary<string, object>{{"CreditDelta", credDif.ToString()}}, false, 0L, false);
                            }
                        }
                    }
                }
                
            }
            
        }
        catch (Exception)
        {
            
        }
        
    }
    

    
}
