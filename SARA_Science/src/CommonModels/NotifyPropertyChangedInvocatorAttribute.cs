/*
 * Empty marker attribute with no members and no behavior of its own.
 */
using System;

namespace SARA_Science.CommonModels
{
    class NotifyPropertyChangedInvocatorAttribute :Attribute
    {
    }
}
