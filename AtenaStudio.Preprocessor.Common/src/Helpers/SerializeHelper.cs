/*
 * Reads typed values from XML, either from an attribute of a named child element or from the
 * element's own attribute, parsing them through ParserHelper. Each method returns false when the
 * node is absent or parsing fails, and only the mustExist options report a missing attribute.
 */
using System;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Helpers
{
  public static class SerializeHelper
  {
    #region Public Methods
    public static bool TryLoadProperty<T>(this XElement element, string name, string type, out T value)
    {
      value = default(T);

      var innerElement = element.Element(name);
      if (innerElement != null)
      {
        // type names the attribute to read, not a data type.
        var attribute = innerElement.Attribute(type);
        if (attribute != null)
        {
          return ParserHelper.TryParse<T>(attribute.Value, out value);
        }
      }

      return false;
    }

    public static bool TryLoadArrayAttribProperty<T>(XElement element, string innerElementName, string attributeName, out T[] values)
    {
      values = null;
      var innerElement = element.Element(innerElementName);
      // This non-extension overload reads a comma-separated list from a child element's attribute;
      // a missing element or attribute returns false without a message.
      return innerElement != null && innerElement.Attribute(attributeName) != null && ParserHelper.TryParseArraySeparatedByComma<T>(innerElement.Attribute(attributeName).Value, out values);
    }

    public static bool TryLoadArrayAttribProperty<T>(this XElement element, string attribName, out T[] values, bool mustExist = false, int exactValuesCount = -1)
    {
      values = null;
      var attribute = element.Attribute(attribName);
      if (attribute != null)
      {
        var result = ParserHelper.TryParseArraySeparatedByComma<T>(attribute.Value, out values);
        // An exactValuesCount of 0 or less, -1 by default, skips the count check. A mismatch, such
        // as 2 values where 3 are required, is reported and gives false, while values keeps the
        // parsed array.
        if (result && (exactValuesCount > 0) && (values.Length != exactValuesCount))
        {
          RegularMessages.ErrorWrongNumberOfValues(values.Length, exactValuesCount);
          return false;
        }
        return result;
      }
      else
      {
        // mustExist only decides whether the absence is reported; the result is false either way.
        if (mustExist)
        {
          RegularMessages.ErrorNotFoundSerializeAttribName(attribName, element.Name.LocalName);
        }

        return false;
      }
    }

    public static bool TryLoadAttribProperty<T>(this XElement element, string attribName, out T value, bool mustExist = false)
    {
      value = default(T);

      var attribute = element.Attribute(attribName);
      if (attribute != null)
      {
        return ParserHelper.TryParse<T>(attribute.Value, out value);
      }
      else
      {
        if (mustExist)
        {
          RegularMessages.ErrorNotFoundSerializeAttribName(attribName, element.Name.LocalName);
        }

        return false;
      }
    }
    #endregion
  }
}
