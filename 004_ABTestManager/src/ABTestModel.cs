/*
 * Json.NET maps each experiment entry of the downloaded configuration onto this model.
 * ABTestRelated reads only isOpen, platforms and ab_config to pick a role.
 */
using System.Collections.Generic;

namespace ABTestManager
{
    /// <summary>
    /// Each ab_config dictionary is used by its first pair only: the key is a role name and the
    /// value its share as a decimal string, e.g. {"b":"0.3"}.
    /// </summary>
    public class ABTestModel
    {/// <summary>
     /// 是否开启分流
     /// </summary>
        public string isOpen { get; set; }
        /// <summary>
        /// 获取分流服务器返回数据 role
        /// </summary>
        public List<string> roleArray { get; set; }
        /// <summary>
        /// 获取分流服务器下发的比例配置
        /// </summary>
        public List<Dictionary<string, string>> ab_config { get; set; }
        /// <summary>
        /// 当前分流包适用的平台
        /// </summary>
        public string[] platforms { get; set; }

        public string orginUrl { get; set; }
        public string keywordId { get; set; }
        public string downExeName { get; set; }
        public string keywordid { get; set; }
        public string groupid { get; set; }
        public string planid { get; set; }
        public string creativeid { get; set; }
        public string qhclickid { get; set; }
        public string pageVersion { get; set; }
    }
}
