using System;

namespace Miroza.Tutorial
{
    /// <summary>
    /// Marks a field of a tutorial event or action that the script fills from the value under Key.
    /// DependsOn names the key whose setting the field goes with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class JsonAttribute : Attribute
    {
        public string Key { get; private set; }
        public string DependsOn { get; private set; }
        public string Description { get; private set; }

        public JsonAttribute(string key, string dependsOn, string description)
        {
            Key = key;
            DependsOn = dependsOn;
            Description = description;
        }
    }
}
