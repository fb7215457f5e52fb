/*
 * Places a family instance on a new sketch plane and then rotates it so its facing and hand
 * orientations match requested unit vectors. The public overloads funnel into the five-argument
 * version: a transform supplies its origin, BasisY as the face direction and BasisX as the facing
 * direction, and the symbol-only overload uses Transform.Identity. The core method validates the
 * vectors, derives the hand direction, activates the symbol if needed, creates the instance, and
 * for face-based families applies up to three rotations about the origin. It edits the model, so
 * it needs an open transaction, and it wraps any failure after validation in
 * InvalidOperationException.
 */
using Autodesk.Revit.DB;
using System;

namespace CableTrayConduit
{
    internal static class FamilyInstanceFactory
    {
        /// <summary>
        /// Used as the dot-product limit for perpendicularity and as the angle (radians) and vector
        /// tolerance in the alignment checks.
        /// </summary>
        private const double _angleTolerance = 0.000001;

        public static FamilyInstance PlaceFamilyInstance(this Autodesk.Revit.Creation.ItemFactoryBase itemFactoryBase, FamilySymbol familySymbol)
        {
            // With Transform.Identity the face direction is (0,1,0), facing is (1,0,0), and the
            // derived hand is their cross product (0,0,-1), all at origin (0,0,0).
            return PlaceFamilyInstance(itemFactoryBase, familySymbol, Transform.Identity);
        }

        public static FamilyInstance PlaceFamilyInstance(this Autodesk.Revit.Creation.ItemFactoryBase itemFactoryBase, FamilySymbol familySymbol, Transform transform)
        {
            if (transform is null) throw new ArgumentNullException(nameof(transform));
            return PlaceFamilyInstance(itemFactoryBase, familySymbol, transform.Origin, transform);
        }

        public static FamilyInstance PlaceFamilyInstance(this Autodesk.Revit.Creation.ItemFactoryBase itemFactoryBase, FamilySymbol familySymbol, XYZ origin, Transform transform)
        {
            if (transform is null) throw new ArgumentNullException(nameof(transform));
            return PlaceFamilyInstance(itemFactoryBase, familySymbol, origin, transform.BasisY, transform.BasisX);
        }

        private static bool IsFaceBased(FamilySymbol familySymbol)
        {
            // A family without this parameter is treated as face-based, so it also goes through
            // the rotation steps.
            Parameter parameter = familySymbol.Family.get_Parameter(BuiltInParameter.FAMILY_FEATURE_HOSTED_FLAG);
            return parameter == null || parameter.AsInteger() == 1;
        }

        public static FamilyInstance PlaceFamilyInstance(this Autodesk.Revit.Creation.ItemFactoryBase itemFactoryBase, FamilySymbol familySymbol, XYZ origin, XYZ faceOrientation, XYZ facingOrientation)
        {
            if (itemFactoryBase is null) throw new ArgumentNullException(nameof(itemFactoryBase));
            if (familySymbol is null) throw new ArgumentNullException(nameof(familySymbol));
            if (origin is null) throw new ArgumentNullException(nameof(origin));
            if (faceOrientation is null) throw new ArgumentNullException(nameof(faceOrientation));
            if (facingOrientation is null) throw new ArgumentNullException(nameof(facingOrientation));

            var document = familySymbol.Document;

            if (faceOrientation.IsUnitLength() == false || facingOrientation.IsUnitLength() == false)
            {
                throw new ArgumentException("FaceOrientation and FacingOrientation must be unit vectors.");
            }

            // Perpendicular means an absolute dot product of at most 1e-6; for example
            // (0,1,0)·(1,0,0) = 0 passes.
            var faceDot = faceOrientation.DotProduct(facingOrientation);
            if (Math.Abs(faceDot) > _angleTolerance)
            {
                throw new ArgumentException("FaceOrientation and FacingOrientation must be perpendicular.");
            }

            // This is the sketch plane's normal; two perpendicular unit vectors give a unit cross
            // product, so normalizing only trims rounding error.
            var handOrientation = faceOrientation.CrossProduct(facingOrientation);
            if (handOrientation.IsUnitLength() == false)
            {
                handOrientation = handOrientation.Normalize();
            }

            try
            {
                // Revit requires an active symbol before instances of it can be created.
                if (familySymbol.IsActive == false)
                {
                    familySymbol.Activate();
                }

                var plane = Plane.CreateByNormalAndOrigin(handOrientation, origin);
                var sketchPlane = SketchPlane.Create(document, plane);
                var result = itemFactoryBase.NewFamilyInstance(origin, familySymbol, sketchPlane, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                // Non-face-based instances are returned as placed, with no orientation correction.
                if (IsFaceBased(familySymbol) == false)
                    return result;

                var face = result.FacingOrientation;
                var angle = face.AngleTo(faceOrientation);
                // First rotation: turn the instance's FacingOrientation onto faceOrientation about
                // the axis perpendicular to both.
                if(angle > _angleTolerance)
                {
                    var rotationVector = face.CrossProduct(faceOrientation);
                    // A zero cross product together with a non-zero angle means the two vectors
                    // point in opposite directions, so the turn becomes a half revolution about
                    // the hand direction.
                    if (rotationVector.IsZeroLength())
                    {
                        rotationVector = handOrientation;
                        angle = Math.PI;
                    }
                    rotationVector = rotationVector.Normalize();

                    var rotationLine = Line.CreateBound(origin, origin + rotationVector);
                    ElementTransformUtils.RotateElement(document, result.Id, rotationLine, angle);
                }

                // The orientations below are read from the element fetched again by id after the
                // first rotation.
                result = document.GetElement(result.Id) as FamilyInstance;
                face = result.FacingOrientation;
                var hand = result.HandOrientation;

                angle = hand.AngleTo(handOrientation);
                // Second rotation, about the facing direction, which stays fixed while the hand
                // turns. The sign comes from the cross product: hand (1,0,0) toward target (0,1,0)
                // gives (0,0,1), which agrees with face (0,0,1), so +90° is kept; target (0,-1,0)
                // gives -90°.
                if (angle > _angleTolerance)
                {
                    var rotationVector = face;
                    if (hand.CrossProduct(handOrientation).DotProduct(rotationVector) < 0)
                    {
                        angle = -angle;
                    }
                    rotationVector = rotationVector.Normalize();

                    var rotationLine = Line.CreateBound(origin, origin + rotationVector);
                    ElementTransformUtils.RotateElement(document, result.Id, rotationLine, angle);
                }

                hand = result.HandOrientation;
                // Final guard: a hand still pointing opposite the target after the second step is
                // flipped by a half turn about the face direction.
                if (hand.IsAlmostEqualTo(handOrientation.Negate(), _angleTolerance))
                {
                    XYZ rotationVector = face.Normalize();
                    var rotationLine = Line.CreateBound(origin, origin + rotationVector);
                    ElementTransformUtils.RotateElement(document, result.Id, rotationLine, Math.PI);
                }

                return result;
            }
            catch (Exception ex)
            {
                // The argument checks above throw directly; only failures during activation,
                // placement or rotation are wrapped here.
                throw new InvalidOperationException("Failed to create family instance.", ex);
            }
        }

    }
}
