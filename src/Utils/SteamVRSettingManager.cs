/*
 * Static helpers for a local SteamVR install. Two of them edit steamvr.vrsettings in the SteamVR
 * config folder. The third copies a bundled chaperone file into Steam's config folder when none
 * exists. Every method swallows all exceptions, so a missing file, malformed JSON or a missing key
 * leaves things unchanged and tells the caller nothing.
 */
using ValrevioWpfCommon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace GALVAFEN.Utils
{
    class SteamVRSettingManager
    {
        public SteamVRSettingManager()
        {
        }

        public static void CheckMutiHandDriver()
        {
           
            // The backslash is added by hand, so the returned folder path must not already end
            // with one.
            string path = PathTools.GetSteamVRConfigFilePath() + "\\steamvr.vrsettings";
           
            try
            {
                string strJsonSetting = File.ReadAllText(path);
                JObject jsonContent = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(strJsonSetting);
                //if has node then modify steamvr.activateMultipleDrivers to true else add node

                JToken token = jsonContent.GetValue("steamvr").ToObject<JObject>().GetValue("activateMultipleDrivers");

                // If the file has no "steamvr" object, the lookup above throws and nothing is
                // written. A non-boolean value makes the cast throw in the same way.
                if (token != null && (Boolean)token)//if node == true
                {
                    return;
                }
                // Writing true only when the flag is absent or false avoids rewriting a file that
                // is already correct.
                jsonContent["steamvr"]["activateMultipleDrivers"] = true;
                string strNewJson = jsonContent.ToString();

                // The whole document is rewritten in Newtonsoft's indented layout, so the original
                // formatting is lost.
                File.WriteAllText(path, strNewJson);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Removes "driver_valrevio" only if it has child values; an empty object is kept. A missing
        /// key throws and is swallowed.
        /// </summary>
        public static void CheckEnableValrevioHand()
        {
            string path = PathTools.GetSteamVRConfigFilePath() + "\\steamvr.vrsettings";

            try
            {
                string strJsonSetting = File.ReadAllText(path);
                JObject jsonContent = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(strJsonSetting);
                //if has node "driver_valrevio" then remove it
                if (jsonContent.GetValue("driver_valrevio").HasValues)
                {
                    // Only this top-level key is removed; every other section is written back.
                    jsonContent.Remove("driver_valrevio");
                    string strNewJson = jsonContent.ToString();

                    File.WriteAllText(path, strNewJson);
                }

            }
            catch (Exception)
            {
            }
        }

        public static void CheckSteamCharpter()
        {
            try
            {
                // The string is joined directly with "config\\", so it must end with a path
                // separator.
                string steamPath = CommonFun.GetSteamPath();
                if (string.IsNullOrEmpty(steamPath))
                {
                    return;
                }

                // An existing chaperone file is never replaced; the copy runs only when none is
                // there.
                if (!File.Exists(steamPath + "config\\chaperone_info.vrchap"))
                {
                    // The source is read from Assets under the application's base directory, and a
                    // missing source is swallowed like any other failure.
                    System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\chaperone_info.vrchap"), steamPath+ "config\\chaperone_info.vrchap");
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
