/*
 * Model that identifies a Revit element by its id. Equality and hashing use only that id, so two
 * models for the same element compare equal and collapse in sets. Update looks the element up in a
 * given document. ToModel builds a derived model from an id through that model's one-argument
 * constructor.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.Mvvm;
using System;

namespace jalviNo.Models
{
    public class ElementIdModel : ObservableObject, IEquatable<ElementIdModel>
    {
        public ElementIdModel(ElementId elementId) { Id = elementId; }
        public ElementId Id { get; }

        public virtual Element Update(Document document)
        {
            return document.GetElement(this.Id);
        }

        public bool Equals(ElementIdModel other)
        {
            return this.Id == other.Id;
        }

        public override int GetHashCode() => Id.GetHashCode();
        public override bool Equals(object obj) => obj is ElementIdModel other && Id == other.Id;
    }
    public static class ElementIdModelExtensions
    {
        public static TModel ToModel<TModel>(this ElementId value)
            where TModel : ElementIdModel => (TModel)Activator.CreateInstance(typeof(TModel), value);
    }
}
