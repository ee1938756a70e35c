/*
 * A server response with app update data: the scheme and store URLs, a version number and
 * update_flag. GetCacheKey returns null, and both CreateNew overloads build a fresh AppUpdateInfo
 * from a WWW answer or JSON text.
 */
using UnityEngine;

namespace App.Model
{
    public class AppUpdateInfo : APIResponse
    {
        public string url_scheme;

        public string url_store;

        public int version;

        public AppModel.Bool update_flag;

        protected override string GetCacheKey()
        {
            return null;
        }

        public override APIResponse CreateNew(WWW www)
        {
            return Create<AppUpdateInfo>(www);
        }

        public override APIResponse CreateNew(string jsonText)
        {
            return Create<AppUpdateInfo>(jsonText);
        }
    }
}
