/*
 * Plain data holder for a bid project: its identity and creation time, the project file with its
 * name and folder, and the temp folder that holds project.xml.
 */
using System;

namespace ZBTools.Model
{
    /// <summary>
    /// 投标项目信息
    /// </summary>
    public class ProjectModel
    {
        public string strGuid { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>项目文件路径</summary>
        public string ProjectPath { get; set; }
        public string ProjectName { get; set; }
        public string ProjectDir { get; set; }
        /// <summary>项目临时目录（…ydtbtmp~）</summary>
        public string TempDir { get; set; }
        /// <summary>临时目录下的 project.xml</summary>
        public string ProjectXmlPath { get; set; }
    }
}
