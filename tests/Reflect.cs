using System;
using System.Reflection;

// The forms' and reports' own fields and event handlers, which the tests read and call as a user's actions do.
static class Reflect
{
  // a field of the object's class or of a class it derives from
  public static object Field(object o, string name)
  {
    // GetField never returns a base class's private fields, so each class up the chain is asked in
    // turn.
    for (var t = o.GetType(); t != null; t = t.BaseType)
    {
      var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
      if (f != null) return f.GetValue(o);
    }
    // No class in the chain declares the field.
    throw new ArgumentException(name);
  }

  // an event handler (sender, e), called with no sender
  public static void Call(object o, string handler, EventArgs e)
  {
    o.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { null, e });
  }
}
