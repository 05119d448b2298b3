/*
 * Bundles a BaseObject with an IIAPjStatus as one carrier that has no behavior of its own.
 */
using LorviZa.Model;
using LorviZa.Service;

namespace LorviZa.Models;

public class RegisterDeviceEndCommand
{
    public BaseObject objectInfo { get; set; }
    public IIAPjStatus pjExtStatus { get; set; }
}
