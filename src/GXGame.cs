using UnityEngine;
using System;
using System.Collections;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using System.Collections.Generic;
#if UNITY_WEBPLAYER
using Boomlagoon.JSON;
#else
using SimpleJSON;
#endif

public static class GXGame
{
    public const string NIL = "-";

    const string dbName = "DBGX";
    public static StorageService storageService;

    public static ServiceAPI cloudAPI = null;
    public static void InitCloud() {
        if (cloudAPI != null) return;

        try {
            cloudAPI = new ServiceAPI("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");
            storageService = cloudAPI.BuildStorageService();
        }
        catch(Exception ex) {
            storageService = null;
            Debug.Log("API42 ERROR -----------");
        }
    }

    public static string loadField(string collection, string key, string value, string field) {
        if (storageService == null) return NIL;

        try {
            Storage result = storageService.FindDocumentByKeyValue(dbName, collection, key, value);
            var node = JSON.Parse(result.GetJsonDocList()[0].GetJsonDoc());
            return node[field].Value;
        }
        catch(App42Exception ex ) {
            return NIL;
        }
        catch (Exception ex) {
            Debug.Log("42NOK");
            return NIL;
        }
    }
    public static void updateStats(string game_id, string num) {
        try {
            JSONClass json = new JSONClass();
            json.Add("game_id", game_id);
            json.Add("stat", num);
            string jsonDocument = json.ToString();
            storageService.UpdateDocumentByKeyValue(dbName, "game_stat", "game_id", game_id, jsonDocument);
        }
        catch (App42Exception ex)
        {
            //do nothing
        }
        catch (Exception ex)
        {
            Debug.Log("42NOK");
        }
    }
}
