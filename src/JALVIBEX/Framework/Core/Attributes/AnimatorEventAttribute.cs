using System;

// Marks a method called by an animation event.
[AttributeUsage(AttributeTargets.Method)]
public class AnimatorEventAttribute : Attribute
{
}
