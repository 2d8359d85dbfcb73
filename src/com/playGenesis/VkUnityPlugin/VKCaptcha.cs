/*
 * Captcha data carried in three public string fields: id, url and key.
 */
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public struct VKCaptcha
    {
        public string id;
        public string url;
        public string key;
    }
}
