/*
 * Contract for controls that report which view-model type they work with.
 */
using System;

namespace CalUI
{
    interface IPropertyControl 
    {
        Type ViewModelType { get; }
    }
}
