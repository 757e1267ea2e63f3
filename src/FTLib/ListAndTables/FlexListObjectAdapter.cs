/*
 * Wraps one component or line, or a dummy with no object, so a flex list can read its properties
 * and, for main components, find its sub-components. GetSupportedProperties advertises three fixed
 * names plus one bracketed name per user attribute and per DKI attribute. GetPropertyValue parses
 * those same names back, using AttributeName to split the bracketed ones. Values read from an
 * object carry its ID. Sub-object lookups go through the shared root adapter and are filtered by
 * the master link or the designation reference.
 */
using System.Collections.Generic;
using System.Linq;
using ValdeVan.FluidTools.FlexList.Base;

namespace FTLib.ListAndTables
{
  /// <summary>
  /// One component or line of a circuit as a flex list object. Values carry the object's ID, so
  /// list cells and position numbers lead back to it. A dummy (no object) only names its class.
  /// </summary>
  public class FlexListObjectAdapter : IFlexListObject
  {
    /// <summary>
    /// These prefixes form the property names "user-attribute[NAME]" and "dki-attribute[ID]".
    /// GetSupportedProperties builds the names and AttributeName takes them apart, so both must
    /// change together.
    /// </summary>
    private const string UserAttributePrefix = "user-attribute[";
    private const string DkiAttributePrefix = "dki-attribute[";

    private readonly FlexListRootAdapter root;
    private readonly FTObject item;
    private readonly FTCircuit circuit;
    private readonly FTProject project;
    private readonly FlexListObjectClass objectClass;

    public FlexListObjectAdapter(FlexListRootAdapter root, FTObject item, FTCircuit circuit, FTProject project, string className)
    {
      this.root = root;
      this.item = item;
      this.circuit = circuit;
      this.project = project;
      // The name and the display name are both the class name the caller passes; the third
      // argument stays empty.
      objectClass = new FlexListObjectClass(className, className, "");
    }

    public FlexListObjectClass ObjectClass
    {
      get { return objectClass; }
    }

    public object WrappedObject
    {
      get { return item; }
    }

    public IPropertyValue GetPropertyValue(string propertyName, string dkiLanguage)
    {
      // A dummy (null item) or an empty property name gives an empty value rather than "not
      // found".
      if (item == null || string.IsNullOrEmpty(propertyName))
        return FlexListPropertyValue.Empty;
      FTComponent comp = item as FTComponent;
      FTLine line = item as FTLine;
      // Only components and lines have properties here; any other FTObject reports every property
      // as not found.
      if (comp == null && line == null)
        return FlexListPropertyValue.PropertyNotFound;
      // Past the check above, exactly one of comp and line is non-null, so these conditionals
      // never dereference null.
      switch (propertyName)
      {
        case "designation":
          return Value(comp != null ? comp.designation : line.designation, propertyName);
        case "location":
          return Value(comp != null ? comp._f3419_(circuit, project) : line._f3408_, propertyName);
        case "display-in-parts-list":
          return FlexListPropertyValue.Create(comp != null ? comp.display_in_parts_lists : line.display_in_parts_lists, item.ID, propertyName);
        case "object-type":
          return Value(objectClass.DisplayName, propertyName);
      }
      // User attributes are tried before DKI ones, and a name in neither form falls through to not
      // found. Example: "user-attribute[Color]" gives "Color".
      string name = AttributeName(propertyName, UserAttributePrefix);
      if (name != null)
        return Value(comp != null ? comp.GetAttributeValue(name) : line.GetAttributeValue(name), propertyName);
      name = AttributeName(propertyName, DkiAttributePrefix);
      if (name != null)
      {
        // A DKI attribute is looked up by the id between the brackets, while a user attribute is
        // looked up by its name.
        FTComponent.DkiAttributes dki = comp != null ? comp.DKI : line.DKI;
        return Value(dki != null ? dki.GetAttributeValue(name) : null, propertyName);
      }
      return FlexListPropertyValue.PropertyNotFound;
    }

    public IEnumerable<FlexListProperty> GetSupportedProperties()
    {
      yield return new FlexListProperty { Name = "designation", DisplayName = "designation", Type = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.DataType.String };
      yield return new FlexListProperty { Name = "location", DisplayName = "location", Type = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.DataType.String };
      yield return new FlexListProperty { Name = "display-in-parts-list", DisplayName = "display-in-parts-list", Type = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.DataType.Bool };
      FTComponent comp = item as FTComponent;
      FTLine line = item as FTLine;
      List<FTComponent.ComponentAttribute> userAttributes = comp != null ? comp.UserAttributes : line != null ? line.UserAttributes : null;
      if (userAttributes != null)
      {
        foreach (FTComponent.ComponentAttribute attribute in userAttributes)
          yield return new FlexListProperty { Name = UserAttributePrefix + attribute.name + "]", DisplayName = attribute.name, Type = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.DataType.String };
      }
      FTComponent.DkiAttributes dki = comp != null ? comp.DKI : line != null ? line.DKI : null;
      if (dki != null)
      {
        foreach (FTComponent.ComponentAttribute attribute in dki)
          yield return new FlexListProperty { Name = DkiAttributePrefix + attribute.id + "]", DisplayName = attribute.name, Type = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.DataType.String };
      }
    }

    /// <summary>
    /// A main component's sub-components are the schematics devices bound to it: their master is
    /// the link target (master_device_id) or else the referenced designation (as FTComponent._f3419_ follows
    /// them).
    /// </summary>
    public IEnumerable<IFlexListObject> GetAllSubObjectsOf(FlexListObjectRequest selectParam)
    {
      // Only a main component asked for the sub-component class yields anything; any other pairing
      // gives an empty sequence.
      if (item == null || objectClass.Name != FlexListRootAdapter.MainComponent || selectParam.ObjectClass != FlexListRootAdapter.SubComponent)
        return Enumerable.Empty<IFlexListObject>();
      return root.GetAllSubObjectsOf(selectParam).Where(sub =>
      {
        // This cast needs every sub-object the root returns to wrap an FTComponent.
        FTComponent comp = (FTComponent)sub.WrappedObject;
        // A positive master_device_id wins; zero or less falls back to the designation reference.
        // Example: master_device_id 0 and designation_id 42 match the main component with ID 42.
        return (comp.master_device_id > 0 ? comp.master_device_id : comp._f340c_.designation_id) == item.ID;
      });
    }

    public IEnumerable<FlexListObjectClass> GetSupportedSubClasses()
    {
      if (objectClass.Name == FlexListRootAdapter.MainComponent)
        yield return new FlexListObjectClass(FlexListRootAdapter.SubComponent, FlexListRootAdapter.SubComponent, "");
    }

    public IFlexListObject GetDummyObjectFor(FlexListObjectRequest selectParam)
    {
      if (objectClass.Name != FlexListRootAdapter.MainComponent || selectParam.ObjectClass != FlexListRootAdapter.SubComponent)
        return null;
      // The dummy has no object and no circuit; it carries only the sub-component class name.
      return new FlexListObjectAdapter(root, null, null, project, selectParam.ObjectClass);
    }

    public void Initialize()
    {
    }

    private IPropertyValue Value(string value, string propertyName)
    {
      // A null value becomes "", so cells never hold null. This reads item.ID, so it must only be
      // reached with a non-null item.
      return FlexListPropertyValue.Create(value ?? "", item.ID, propertyName);
    }

    /// <summary>
    /// The NAME of "prefix NAME]", or null when the property has another form.
    /// </summary>
    private static string AttributeName(string propertyName, string prefix)
    {
      // Both the prefix and the closing bracket must be present. Example: "dki-attribute[A7]" has
      // a prefix of length 14 and a total length of 17, so Substring(14, 2) gives "A7", and
      // "user-attribute[]" gives "".
      if (!propertyName.StartsWith(prefix) || !propertyName.EndsWith("]"))
        return null;
      return propertyName.Substring(prefix.Length, propertyName.Length - prefix.Length - 1);
    }
  }
}
