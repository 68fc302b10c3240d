/*
 * Choice between Monster (0) and Encounter (1); each member carries a Description string matching
 * its name.
 */
using System.ComponentModel;

public enum ItsQuiet_Choice
{
    [Description("Monster")] Monster = 0,
    [Description("Encounter")] Encounter = 1
}
