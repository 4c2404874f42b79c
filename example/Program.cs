// The host's part, and no more: with a drawing open in the host stand-in, it loads the plug-in,
// initialises it, then runs the commands and ribbon buttons typed on standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;

static class Program
{
    static void Main()
    {
        Console.WriteLine("Drawing: " + Application.DocumentManager.MdiActiveDocument.Name);
        // The plug-in is expected beside the running executable, under this fixed file name.
        Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoCADPelneren.dll"));
        Type[] types;
        try
        {
            types = plugin.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            // Types that failed to load appear as null in the exception's Types array; the rest
            // are kept and still used.
            types = e.Types.Where(t => t != null).ToArray();
        }
        // Each concrete IExtensionApplication is created through its parameterless constructor and
        // initialised before commands and buttons are gathered, so ribbon buttons it adds are
        // found below.
        foreach (Type type in types.Where(t => Loads(() => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract)))
            ((IExtensionApplication)Activator.CreateInstance(type)).Initialize();

        // Where two methods register one name, the one declared later takes it.
        Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        // Sorting by metadata token and assigning names in that order lets the last method keep a
        // shared name; DeclaredOnly keeps an inherited method from being listed again under each
        // subclass.
        foreach (MethodInfo method in types.Where(t => Loads(() => t.GetMethods(all) != null)).SelectMany(t => t.GetMethods(all)).OrderBy(m => m.MetadataToken))
            if (Loads(() => method.IsDefined(typeof(CommandMethodAttribute))))
                foreach (CommandMethodAttribute command in method.GetCustomAttributes<CommandMethodAttribute>())
                    commands[command.GlobalName] = method;
        // Only RibbonButton items lying directly in a panel's source are taken.
        List<RibbonButton> buttons = ComponentManager.Ribbon.Tabs.SelectMany(tab => tab.Panels).SelectMany(panel => panel.Source.Items).OfType<RibbonButton>().ToList();
        Console.WriteLine("Commands: " + string.Join(", ", commands.Keys));
        Console.WriteLine("Ribbon: " + string.Join(", ", buttons.Select(b => b.Text + " (" + b.Id + ")")));

        while (true)
        {
            Console.Write("Command: ");
            string line = Console.ReadLine();
            // ReadLine gives null at the end of input, which also ends the loop.
            if (string.IsNullOrWhiteSpace(line) || line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                break;
            line = line.Trim();
            try
            {
                MethodInfo method;
                RibbonButton button = buttons.FirstOrDefault(b => line.Equals(b.Id, StringComparison.OrdinalIgnoreCase) || line.Equals(b.Text, StringComparison.OrdinalIgnoreCase));
                // A command is tried before a button, so a line that names both runs the command;
                // an instance command gets a new object of its declaring type on each run.
                if (commands.TryGetValue(line, out method))
                    method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                else if (button != null)
                    button.CommandHandler.Execute(button);
                else
                    Console.WriteLine("Unknown command \"" + line + "\".");
            }
            catch (System.Exception e)
            {
                // Invoke wraps what the command throws in TargetInvocationException, so the inner
                // exception is the one shown; the loop then goes on to the next command.
                System.Exception error = e is TargetInvocationException ? e.InnerException : e;
                Console.WriteLine(error.GetType().FullName + ": " + error.Message);
            }
        }
    }

    /// <summary>
    /// Mono has no WPF: what is built on it cannot load and is passed over, as the rest still can.
    /// </summary>
    static bool Loads(Func<bool> test)
    {
        try
        {
            return test();
        }
        catch (System.Exception)
        {
            // Any exception, not only a failure to load, counts as false.
            return false;
        }
    }
}
