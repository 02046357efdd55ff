// Stand-in for the host program's library dravalix.devices, which can't be had here: a base
// property, a predefined (or device) value, one device, and the selector's filter request.
using System;
using System.Collections.Generic;

namespace dravalix.devices;

/// <summary>A base property: the column that every device below its node has.</summary>
public class DeviceParameter
{
    public string Guid { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public ParameterType Type { get; set; }
    public List<string> Options { get; set; } = [];
    public bool Obligation { get; set; }
    public ParameterDimension Dimension { get; set; }
    public string Unit { get; set; }
}

/// <summary>A value of the base property with that Guid, predefined at a node or held by a device.</summary>
public class DeviceMinorParameter
{
    public string Guid { get; set; }
    public string Value { get; set; }
}

public class Device
{
    public int Id { get; set; }
    public List<DeviceMinorParameter> Props { get; } = [];

    public DeviceMinorParameter AddProp()
    {
        var prop = new DeviceMinorParameter();
        Props.Add(prop);
        return prop;
    }

    public void RemovePropByGuid(string guid) => Props.RemoveAll(p => p.Guid == guid);

    public void RemoveAllProps() => Props.Clear();
}

/// <summary>The host's filter for the selector: (parameter name, value) pairs that a device must match.</summary>
public class DeviceInfoRequest
{
    public List<Tuple<string, string>> Parameters { get; } = [];
}
