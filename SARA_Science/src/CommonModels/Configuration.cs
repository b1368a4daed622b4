/*
 * Holds comment-marker settings keyed by ConfigurationEnum, either read from "key=value" lines of
 * an init file or filled with three defaults, and writes them back as text. Keys are matched
 * through enum descriptions by EnumUtils in both directions.
 */
using SARA_Science.Enums;
using SARA_Science.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SARA_Science.CommonModels
{
    [Serializable]
    public class Configuration : Dictionary<ConfigurationEnum, String>
    {
        public Configuration( string PathToInitFile)
        {
            FileUtils.FileToStringList(PathToInitFile).ForEach(Line =>
            {
                string[] keyValue = Line.Split('=');
                // Lines without exactly one '=' are skipped, so "a=b=c" (three parts) or a blank
                // line adds nothing.
                if (2 == keyValue.Length)
                {
                    ConfigurationEnum? confEnum = EnumUtils.FindEnumByDescirption<ConfigurationEnum>(keyValue[0].Trim());
                    if (confEnum != null)
                    {
                        // Add throws when the same key appears twice in the file.
                        this.Add((ConfigurationEnum)confEnum, keyValue[1].Trim());
                    }
                }
            });
        }
        public Configuration(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        public Configuration() : base()
        {
            this.Add(ConfigurationEnum.MARK_OPEN, "/*");
            this.Add(ConfigurationEnum.MARK_APPEND, "#");
            this.Add(ConfigurationEnum.MARK_CLOSE, "*/");
        }
        static readonly string CONFIG_FILE_ASSIGNEMENT = " = ";
        public String ToKeyValueLines(int LanguageIndex)
        {
            // Aggregate has no seed, so an empty configuration throws instead of returning an
            // empty string.
            return this.Select(x => EnumUtils.GetDescriptionValueByIndex(x.Key, LanguageIndex) + CONFIG_FILE_ASSIGNEMENT + x.Value).Aggregate((s1, s2) => s1 + Environment.NewLine + s2);
        }
    }
}
