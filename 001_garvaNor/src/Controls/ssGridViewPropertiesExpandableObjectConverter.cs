/*
 * Lets the property grid rebuild ssGridViewProperties whenever a sub-property is edited. Returning
 * true makes the grid call CreateInstance with the current values, and the new object gets a fresh
 * ssDataSet from its field initializer.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace garvaNor.Controls
{
    public class ssGridViewPropertiesExpandableObjectConverter: ExpandableObjectConverter
    {
        public override Boolean GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return (true);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new ssGridViewProperties()
            {
                GridPrepare = ((GridPrepare)propertyValues["GridPrepare"]),
                TableName = propertyValues["TableName"].ToString()
            };
        }
    }
}
