using System;

/// <summary>
/// The platform's name of an <see cref="Achievement"/>, read when the achievement is marked.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AchievementNameAttribute : Attribute
{
    public string Name { get; private set; }

    public AchievementNameAttribute(string name)
    {
        Name = name;
    }
}
