// Stand-in for the host program's library dravalix.devices, which can't be had here: the
// catalog's tree of device types, groups and tables, with the properties each node defines.
using System.Collections.Generic;
using System.Linq;

namespace dravalix.devices;

/// <summary>What a type, a group and a table have alike: an id, a name and own base properties.</summary>
public abstract class DeviceNode
{
    public int Id { get; set; }
    public string Name { get; set; }
    public List<DeviceParameter> BaseProps { get; } = [];

    /// <summary>The node above: none for a type, a type or a group for a group, a group for a table.</summary>
    internal DeviceNode Parent { get; set; }

    public DeviceParameter AddBaseProp()
    {
        var prop = new DeviceParameter { Guid = System.Guid.NewGuid().ToString() };
        BaseProps.Add(prop);
        return prop;
    }

    public void RemoveBasePropByGuid(string guid) => BaseProps.RemoveAll(p => p.Guid == guid);

    /// <summary>The nodes from the type down to this one.</summary>
    internal List<DeviceNode> PathFromTop()
    {
        var path = new List<DeviceNode>();
        for (var node = this; node != null; node = node.Parent)
        {
            path.Insert(0, node);
        }
        return path;
    }

    /// <summary>One more than the largest of the ids, so a new id is unique among them.</summary>
    internal static int NextId(IEnumerable<int> ids) => ids.DefaultIfEmpty().Max() + 1;

    internal static DeviceGroup AddGroupTo(DeviceNode parent, List<DeviceGroup> groups, string name)
    {
        var group = new DeviceGroup { Id = NextId(groups.Select(g => g.Id)), Name = name, Parent = parent };
        groups.Add(group);
        return group;
    }
}

public class DeviceType : DeviceNode
{
    public List<DeviceGroup> GroupsList { get; } = [];

    public DeviceGroup AddGroup(string name) => AddGroupTo(this, GroupsList, name);

    public void RemoveGroup(int id) => GroupsList.RemoveAll(g => g.Id == id);
}

/// <summary>A group or a table: it may predefine values and show the properties it inherits.</summary>
public abstract class DeviceBranch : DeviceNode
{
    public bool ShowBaseProps { get; set; }
    public List<DeviceMinorParameter> MinorProps { get; } = [];

    /// <summary>The group names from the top group down to this node, joined with '\'.</summary>
    public string ShortPath => string.Join("\\", PathFromTop().OfType<DeviceBranch>().Select(n => n.Name));

    public DeviceMinorParameter AddMinorProp()
    {
        var prop = new DeviceMinorParameter();
        MinorProps.Add(prop);
        return prop;
    }

    public void RemoveMinorPropByRef(DeviceMinorParameter prop) => MinorProps.Remove(prop);

    /// <summary>The type's base properties, then each group's from the top down, then this node's own.</summary>
    public List<DeviceParameter> CollectBaseDeviceProps() => PathFromTop().SelectMany(n => n.BaseProps).ToList();

    /// <summary>The values predefined by the ancestor groups and by this node.</summary>
    public List<DeviceMinorParameter> CollectMinorDeviceProps() =>
        PathFromTop().OfType<DeviceBranch>().SelectMany(n => n.MinorProps).ToList();
}

public class DeviceGroup : DeviceBranch
{
    public List<DeviceGroup> GroupsList { get; } = [];
    public List<DeviceTable> Tables { get; } = [];

    public DeviceGroup AddGroup(string name) => AddGroupTo(this, GroupsList, name);

    public void RemoveGroup(int id) => GroupsList.RemoveAll(g => g.Id == id);

    public DeviceTable AddTable(string name)
    {
        var table = new DeviceTable { Id = NextId(Tables.Select(t => t.Id)), Name = name, Parent = this };
        Tables.Add(table);
        return table;
    }

    public void RemoveTable(int id) => Tables.RemoveAll(t => t.Id == id);

    /// <summary>
    /// A deep copy of the table, added to this group under a new id. Its own base properties get new
    /// Guids, and its predefined values and device values follow them.
    /// </summary>
    public DeviceTable CreateTableCopy(int id)
    {
        var source = Tables.Single(t => t.Id == id);
        var copy = AddTable(source.Name);
        copy.ImageUrl = source.ImageUrl;
        copy.Specification = source.Specification;
        copy.ShowBaseProps = source.ShowBaseProps;

        var newGuids = new Dictionary<string, string>();
        foreach (var prop in source.BaseProps)
        {
            var newProp = copy.AddBaseProp();
            newGuids[prop.Guid] = newProp.Guid;
            newProp.Name = prop.Name;
            newProp.Description = prop.Description;
            newProp.Type = prop.Type;
            newProp.Options = [.. prop.Options];
            newProp.Obligation = prop.Obligation;
            newProp.Dimension = prop.Dimension;
            newProp.Unit = prop.Unit;
        }

        void CopyValues(IEnumerable<DeviceMinorParameter> from, System.Func<DeviceMinorParameter> add)
        {
            foreach (var value in from)
            {
                var newValue = add();
                newValue.Guid = value.Guid != null && newGuids.TryGetValue(value.Guid, out var guid) ? guid : value.Guid;
                newValue.Value = value.Value;
            }
        }

        CopyValues(source.MinorProps, copy.AddMinorProp);
        foreach (var device in source.DevicesList)
        {
            var newDevice = copy.AddDevice();
            newDevice.Id = device.Id;
            CopyValues(device.Props, newDevice.AddProp);
        }
        return copy;
    }

    /// <summary>The base properties of every group and table below this group.</summary>
    public List<DeviceParameter> CollectChildBaseDeviceProps() => Descendants().SelectMany(n => n.BaseProps).ToList();

    /// <summary>The values predefined by every group and table below this group.</summary>
    public List<DeviceMinorParameter> CollectChildMinorDeviceProps() => Descendants().SelectMany(n => n.MinorProps).ToList();

    private IEnumerable<DeviceBranch> Descendants() =>
        Tables.Concat<DeviceBranch>(GroupsList.SelectMany(g => g.Descendants().Prepend(g)));
}

public class DeviceTable : DeviceBranch
{
    public string ImageUrl { get; set; }
    public string Specification { get; set; }
    public List<Device> DevicesList { get; } = [];

    public Device AddDevice()
    {
        var device = new Device { Id = NextId(DevicesList.Select(d => d.Id)) };
        DevicesList.Add(device);
        return device;
    }

    public void RemoveDevice(int id) => DevicesList.RemoveAll(d => d.Id == id);

    public Device FindDevice(int id) => DevicesList.Find(d => d.Id == id);
}
