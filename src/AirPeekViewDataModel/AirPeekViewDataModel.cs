using System;

using EDGCommon;

namespace SelvoNix.AirPeekViewDataModel
{
    // 自定義字串
    public class StringValueAttribute : Attribute
    {
        /// <summary>
        /// This property holds the string value that we are giving
        /// to the particular enum option.  It will be set when 
        /// the Attribute is instantiated.
        /// </summary>
        public string StringValue { get; protected set; }

        /// <summary>
        /// This constructor is called by the Attribute constructor when 
        /// setting up the StringValue Attribute.
        /// </summary>
        /// <param name="value"></param>
        public StringValueAttribute(string value)
        {
            //Set the StringValue to be the string given in the constructor.
            StringValue = value;
        }
    }

    /// <summary>
    /// Extension that reads the StringValueAttribute text attached to an enum member.
    /// </summary>
    public static class GetEnumStringValue
    {
        public static string GetStringValue(this Enum value)
        {
            string output = null;

            //Get the type.
            Type type = value.GetType();

            //Get fieldinfo for this type.
            System.Reflection.FieldInfo fi = type.GetField(value.ToString());
            if (fi == null)
                return null;

            //Get the stringvalue attributes.  
            StringValueAttribute[] attrs = fi.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];

            // Returns null when the member has no StringValueAttribute.
            if (attrs.Length == 0)
                return null;

            // Only the first attribute is used if there are several.
            output = attrs[0].StringValue;

            return output;
        }
    }

    /// <summary>
    /// Plain data holder; it has no validation or defaults beyond the type defaults.
    /// </summary>
    public class ConfigInfo
    {
        public Band WifiBand { get; set; }
        public UInt16 ChannelNum { get; set; }
        public UInt16 Management { get; set; }
        public UInt16 Control { get; set; }
        public UInt16 Data { get; set; }
        public MACAddress MAC { get; set; }
        public string UploadFolder { get; set; }
    }
}
