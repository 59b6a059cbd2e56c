/*
 * Defines the method attribute that marks console commands, and their parameter records. The help
 * command reads these for its listings and per-command details, and execution will only invoke a
 * scene method that carries one.
 */
using System;
using System.Collections.Generic;

[AttributeUsage(AttributeTargets.Method)]
public class ConsoleCommand : Attribute
{
    public string Name;
    public string Description;
    public List<ConsoleCommandParameter> parameters = new List<ConsoleCommandParameter>();

    public ConsoleCommand(string name, string desc)
    {
        Name = name;
        Description = desc;
    }

    /// <summary>
    /// Takes the trailing strings as (name, description) pairs and expects an even count, so "x",
    /// "X value", "y", "Y value" gives two parameters.
    /// </summary>
    public ConsoleCommand(string name, string desc, params string[] parameters)
    {
        Name = name;
        Description = desc;
        this.parameters = new List<ConsoleCommandParameter>();
        for (int k = 0; k < parameters.Length; k+=2)
        {
            this.parameters.Add(ConsoleCommandParameter.New(parameters[k], parameters[k+1]));
        }
    }
}

public class ConsoleCommandParameter
{
    public string Name;
    public string Description;

    public static ConsoleCommandParameter New(string name, string desc)
    {
        return new ConsoleCommandParameter() { Name = name, Description = desc };
    }
}
