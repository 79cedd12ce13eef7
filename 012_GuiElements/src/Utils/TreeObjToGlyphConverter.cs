/*
 * Turns a tree node into the glyph string shown beside it, as a WPF multi-value converter. Convert
 * first honours a non-empty string passed as the second binding value. Otherwise it expects a
 * TreeObjAvatar as the first value and switches on its TreeObjType cast to TreeObjTypesEnum; for
 * some types it switches again on TreeObjMod cast to TreeObjModEnum to pick a variant. Each case
 * returns a one-character string literal, and many types share the same literal. A type the switch
 * does not name gets the application resource keyed DefaultIcon, a first value that is not an
 * avatar gets string.Empty, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using GuiElements.Common;

namespace GuiElements.Utils {
    /// <summary>
    /// Declared with no access modifier, so the class is internal to its assembly. It has no
    /// fields, so each result depends only on the arguments of the call and one instance can back
    /// any number of bindings.
    /// </summary>
    class TreeObjToGlyphConverter : System.Windows.Data.IMultiValueConverter {

        /// <summary>
        /// The result comes from one of four sources: the caller's override string, string.Empty, a
        /// literal chosen by type and modifier, or the DefaultIcon resource. targetType, parameter
        /// and culture are never read, so the same values give the same output whatever the binding
        /// asks for.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // The second value acts as an override. It is returned unchanged, and the avatar is
            // never inspected, when at least two values arrive and values[1] is a string with at
            // least one character. A null, an empty string or a non-string object there falls
            // through to the lookup below. For example, values = { avatar, "A" } returns "A",
            // while values = { avatar, 5 } ignores the 5. Elements after index 1 are never read.
            if(values.Length > 1 && values[1] is string && !string.IsNullOrEmpty((string)values[1])) {
                return values[1];
            }
            // values[0] is read with no length check, so the array must hold at least one element.
            // A first value that is null or of any other type fails the is test and yields
            // string.Empty. This differs from the DefaultIcon result given to an avatar whose type
            // has no case.
            if(!(values[0] is TreeObjAvatar)) {
                return string.Empty;
            }
            // The type test above guarantees this cast succeeds. TreeObjType, and inside some
            // sections TreeObjMod, are both read from this one instance, so the two values always
            // come from the same node.
            var avatar = (TreeObjAvatar)values[0];
            var type = avatar.TreeObjType;
            // TreeObjType is cast to the enum. A cast to an enum type does not check that the
            // result is a declared member, so a value no label names reaches the default section
            // at the end. C# requires case labels to have distinct constant values, so no two
            // sections can claim the same type, and the order of sections has no effect on which
            // one matches.
            switch((TreeObjTypesEnum)type) {
                // Every section ends in return, so none needs a break, and C# forbids running from
                // one section into the next. Stacked labels, used further down, are the only way
                // two types share a section.
                case TreeObjTypesEnum.AggregateOperation: {
                        return "\uE016";
                    }
                // Angle dimensions from four sources share this literal: AngleDimensionObject,
                // D3AngularUnhistoriedDimension, OperationAngularDimension and
                // SketchAngularDimension. A glyph change meant for all of them has to be made in
                // each of those cases.
                case TreeObjTypesEnum.AngleDimensionObject: {
                        return "\uE3EB";
                    }
                // The sub-element family is kept apart. AnySubElement, AuxiliarySubElement,
                // BodySubElement, SubElement and SubElementArrayComp each return a different
                // literal, so no single edit covers them all.
                case TreeObjTypesEnum.AnySubElement: {
                        return "\uE5AA";
                    }
                // Unlike the other dimension groups, the two arc dimensions do not match:
                // ArcDimensionObject returns a different literal from SketchArcDimension.
                case TreeObjTypesEnum.ArcDimensionObject: {
                        return "\uEDD1";
                    }
                case TreeObjTypesEnum.Arc3D: {
                        return "\uE1A6";
                    }
                // AreaMeasurement, DistanceAngleMeasurement, EdgeLengthMeasurement and
                // WoodenBranchMeasurements each return their own literal.
                case TreeObjTypesEnum.AreaMeasurement: {
                        return "\uE4A8";
                    }
                // The assembly sections pair up with the instance sections. Assembly3D matches the
                // default of AssemblyInstance, Assembly3DMirror matches AssemblyInstanceMirror,
                // Assembly3DTech matches AssemblyTechInstance, and Assembly3DTechMirror matches
                // AssemblyTechInstanceMirror.
                case TreeObjTypesEnum.Assembly3D: {
                        return "\uF710";
                    }
                case TreeObjTypesEnum.Assembly3DMirror: {
                        return "\uE589";
                    }
                case TreeObjTypesEnum.Assembly3DTech: {
                        return "\uF711";
                    }
                case TreeObjTypesEnum.Assembly3DTechMirror: {
                        return "\uE590";
                    }
                case TreeObjTypesEnum.Assembly3DTechVision: {
                        return "\uEEC4";
                    }
                // Assembly3DVision, Assembly3DTechVision and Detail3DVision have no instance
                // counterpart in this switch, and none of their literals is shared with another
                // case.
                case TreeObjTypesEnum.Assembly3DVision: {
                        return "\uEEC3";
                    }
                case TreeObjTypesEnum.AssemblyInstance: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            // The sk_1 and sk_2 literals here are the same ones PartInstance
                            // returns for sk_1 and sk_2, so both instance kinds give identical
                            // glyphs in those two states.
                            case TreeObjModEnum.sk_1: {
                                    return "\uE164";
                                }

                            case TreeObjModEnum.sk_2: {
                                    return "\uE58C";
                                }

                            // Stacked labels map sk_4 and sk_5 to one literal. PartInstance and
                            // PartInstanceMirror return that same literal for the same two values.
                            case TreeObjModEnum.sk_4:
                            case TreeObjModEnum.sk_5: {
                                    return "\uE5A3";
                                }

                            // sk_6 has a label here and in PartInstanceMirror but not in
                            // PartInstance, where the same modifier reaches that section's default
                            // instead.
                            case TreeObjModEnum.sk_6: {
                                    return "\uE5C8";
                                }

                            // Covers sk_3 and every modifier not named above, including undeclared
                            // values produced by the cast.
                            default:
                                return "\uF710";
                        }
                    }
                // Unlike PartInstanceMirror, this section ignores TreeObjMod, so every modifier
                // gives the Assembly3DMirror literal.
                case TreeObjTypesEnum.AssemblyInstanceMirror: {
                        return "\uE589";
                    }
                case TreeObjTypesEnum.AssemblyTechInstance: {
                        return "\uF711";
                    }
                case TreeObjTypesEnum.AssemblyTechInstanceMirror: {
                        return "\uE590";
                    }
                case TreeObjTypesEnum.AuxiliarySubElement: {
                        return "\uE5AC";
                    }
                // Eleven axis cases share this literal: BaseCAxis, the six CAxis cases, CSubAxis,
                // CSubAxisDirection, LocalCAxis and CSubFoldLine.
                case TreeObjTypesEnum.BaseCAxis: {
                        return "\uE2AF";
                    }
                // sk_1 picks a separate literal. Every other modifier, including undeclared ones,
                // gets the general placement literal. LocalCPlacement and CSubLCS use neither of
                // these; they share a third literal.
                case TreeObjTypesEnum.BaseCPlacement: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uE5B0";
                        }
                        return "\uE2A9";
                    }
                // Seventeen plane cases share this literal: BaseCPlane, CMiddlePlane, the nine
                // CPlane cases, CSubConstructivePlane, LocalCPlane, OffsetCPlane,
                // PlaneByPlaneCurve, PlaneTangentAtPoint and UnhistoriedConstrPlane.
                case TreeObjTypesEnum.BaseCPlane: {
                        return "\uE2AE";
                    }
                // BaseLoft and BossLoft return the same literal, while CutLoft and LoftSurface
                // each have their own.
                case TreeObjTypesEnum.BaseLoft: {
                        return "\uE003";
                    }
                case TreeObjTypesEnum.BilletOperation: {
                        return "\uE004";
                    }
                // BilletOperationMirror and MirrorDetailOperation share this literal. It is
                // separate from the literal returned by the mirror-copy and mirror-pattern cases.
                case TreeObjTypesEnum.BilletOperationMirror: {
                        return "\uE5CE";
                    }
                case TreeObjTypesEnum.BindingOperation: {
                        return "\uE1EF";
                    }
                case TreeObjTypesEnum.BlendSurface: {
                        return "\uE1EA";
                    }
                case TreeObjTypesEnum.BlockByPoints: {
                        return "\uEF02";
                    }
                case TreeObjTypesEnum.BlockBySizes: {
                        return "\uEF01";
                    }
                case TreeObjTypesEnum.BodyReposition: {
                        return "\uE018";
                    }
                case TreeObjTypesEnum.BodySubElement: {
                        return "\uE5AB";
                    }
                // With sk_1 this section gives the same literal as UnHistoriedSubSurface. Any
                // other modifier gives the literal also used by ShellThread and by the default of
                // WoodenBranchBody.
                case TreeObjTypesEnum.BodySubObject: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uEB27";
                        }
                        return "\uE597";
                    }
                case TreeObjTypesEnum.BossEvolution: {
                        return "\uE002";
                    }
                // Boss and Cut features pair up by shape but use distinct literals: BossExtrusion
                // and CutExtrusion, BossRevolve and CutRevolve, and BossEvolution and CutEvolution
                // each return different strings.
                case TreeObjTypesEnum.BossExtrusion: {
                        return "\uE000";
                    }
                case TreeObjTypesEnum.BossLoft: {
                        return "\uE003";
                    }
                case TreeObjTypesEnum.BossRevolve: {
                        return "\uE001";
                    }
                case TreeObjTypesEnum.CAxis1PointDirection: {
                        return "\uE2AF";
                    }
                case TreeObjTypesEnum.CAxis2Planes: {
                        return "\uE2AF";
                    }
                case TreeObjTypesEnum.CAxis2Vertices: {
                        return "\uE2AF";
                    }
                case TreeObjTypesEnum.CAxisConeFace: {
                        return "\uE2AF";
                    }
                case TreeObjTypesEnum.CAxisEdge: {
                        return "\uE2AF";
                    }
                case TreeObjTypesEnum.CAxisOperation: {
                        return "\uE2AF";
                    }
                // CConnectCurve3D shares a literal with ConnectCurveOperation, and CFilletCurve3D
                // shares one with FilletCurveOperation. CTrimmedCurve3D shares a third with
                // CutingCurveOperation and TrimmedCurveOperation.
                case TreeObjTypesEnum.CConnectCurve3D: {
                        return "\uE1AE";
                    }
                case TreeObjTypesEnum.CExtensionSurface: {
                        return "\uE1EE";
                    }
                case TreeObjTypesEnum.CFilletCurve3D: {
                        return "\uE1AD";
                    }
                case TreeObjTypesEnum.ChamferOperation: {
                        return "\uE00A";
                    }
                // Six circular cases return this literal whatever they repeat: CircularArrayAny,
                // CircularArrayBody, CircularArrayComponent, CircularArrayPlacement3D,
                // CircularPattern and CircularPatternFaces.
                case TreeObjTypesEnum.CircularArrayAny: {
                        return "\uE01A";
                    }
                case TreeObjTypesEnum.CircularArrayBody: {
                        return "\uE01A";
                    }
                case TreeObjTypesEnum.CircularArrayComponent: {
                        return "\uE01A";
                    }
                case TreeObjTypesEnum.CircularArrayPlacement3D: {
                        return "\uE01A";
                    }
                case TreeObjTypesEnum.CircularPattern: {
                        return "\uE01A";
                    }
                case TreeObjTypesEnum.CircularPatternFaces: {
                        return "\uE01A";
                    }
                case TreeObjTypesEnum.CMiddlePlane: {
                        return "\uE2AE";
                    }
                // CollectionCopyGeometry, CollectionsCopyGeometryContainer, CopyGeometryOperation
                // and WoodenBranchCopyGeometry each return a different literal.
                case TreeObjTypesEnum.CollectionCopyGeometry: {
                        return "\uE008";
                    }
                case TreeObjTypesEnum.CollectionsCopyGeometryContainer: {
                        return "\uE591";
                    }
                // In the collision, continuity and curvature groups, the folder cases return
                // literals distinct from the cases for the items they hold.
                case TreeObjTypesEnum.CollisionObject: {
                        return "\uE4AE";
                    }
                case TreeObjTypesEnum.CollisionFolder: {
                        return "\uED81";
                    }
                // ComponentInstance ignores TreeObjMod, and no other case in this switch returns
                // its literal.
                case TreeObjTypesEnum.ComponentInstance: {
                        return "\uEC40";
                    }
                // The three cone cases, Cylinder, Sphere and the two block cases each have their
                // own literal.
                case TreeObjTypesEnum.ConeByAngle: {
                        return "\uEF09";
                    }
                case TreeObjTypesEnum.ConeByArcs: {
                        return "\uEF0A";
                    }
                case TreeObjTypesEnum.ConeByHeight: {
                        return "\uEF08";
                    }
                case TreeObjTypesEnum.ConicCurve3D: {
                        return "\uEE30";
                    }
                case TreeObjTypesEnum.ConicSectionSurface: {
                        return "\uEDA0";
                    }
                // ConjunctivePoint and ControlPoint each share a literal with their CSub
                // counterparts further down.
                case TreeObjTypesEnum.ConjunctivePoint: {
                        return "\uE4B2";
                    }
                case TreeObjTypesEnum.ConnectCurveOperation: {
                        return "\uE1AE";
                    }
                case TreeObjTypesEnum.ContinuityCheck: {
                        return "\uED7A";
                    }
                case TreeObjTypesEnum.ContinuityCheckFolder: {
                        return "\uED82";
                    }
                case TreeObjTypesEnum.Contour3D: {
                        return "\uE1B2";
                    }
                case TreeObjTypesEnum.ControlPoint: {
                        return "\uE4B1";
                    }
                case TreeObjTypesEnum.CopyGeometryOperation: {
                        return "\uE007";
                    }
                case TreeObjTypesEnum.CPlane3Vertices: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.CPlaneAngle: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.CPlaneEdgePoint: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.CPlaneLineToEdge: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.CPlaneLineToFlat: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.CPlaneNormalToSurface: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.CPlaneParallel: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.CPlanePerpendicular: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.CPlaneTangentToSurface: {
                        return "\uE2AE";
                    }
                // Seven point-like cases share this literal: CPoint3D, CSubCopyPoint3D,
                // CSubPoint3D, CurvatureExtremumPoint, CurvatureInflectionPoint,
                // GravityCenterPoint and PointCurve. The three PointsArray cases each use a
                // different literal.
                case TreeObjTypesEnum.CPoint3D: {
                        return "\uE1A0";
                    }
                case TreeObjTypesEnum.CPolygonalLine3D: {
                        return "\uE1A9";
                    }
                // CSpline3D and CSubSpline3D return the same literal, while MultiSplines and
                // SplineOnSurface each have their own.
                case TreeObjTypesEnum.CSpline3D: {
                        return "\uE1AA";
                    }
                case TreeObjTypesEnum.CSubAxis: {
                        return "\uE2AF";
                    }
                case TreeObjTypesEnum.CSubAxisDirection: {
                        return "\uE2AF";
                    }
                case TreeObjTypesEnum.CSubConjunctivePoint: {
                        return "\uE4B2";
                    }
                case TreeObjTypesEnum.CSubConstructivePlane: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.CSubContour: {
                        return "\uE1B2";
                    }
                case TreeObjTypesEnum.CSubControlPoint: {
                        return "\uE4B1";
                    }
                case TreeObjTypesEnum.CSubCopyPoint3D: {
                        return "\uE1A0";
                    }
                // CSubLCS and LocalCPlacement share this literal, which is distinct from both
                // BaseCPlacement results.
                case TreeObjTypesEnum.CSubLCS: {
                        return "\uE4AC";
                    }
                case TreeObjTypesEnum.CSubPoint3D: {
                        return "\uE1A0";
                    }
                // Sketch-like nodes share this literal: CSubSketch, LocationSketch, Sketch, and
                // GrFragment when its modifier is sk_1.
                case TreeObjTypesEnum.CSubSketch: {
                        return "\uE2A7";
                    }
                case TreeObjTypesEnum.CSubSpline3D: {
                        return "\uE1AA";
                    }
                // Five thread cases return this literal: CSubThread, LiftingThread,
                // SymbolicThread, SymbolicThreadCopy and UnhistoriedThread. ShellThread and
                // RemoveShellThreadOper use other literals.
                case TreeObjTypesEnum.CSubThread: {
                        return "\uE2E0";
                    }
                case TreeObjTypesEnum.CTrimmedCurve3D: {
                        return "\uE1B0";
                    }
                // Four labels are stacked on this one section. Three further unhistoried curve
                // cases below return the same literal from sections of their own, so seven types
                // yield it in all.
                case TreeObjTypesEnum.CUnhistoredCurve3D:
                case TreeObjTypesEnum.DeprecatedCurve3D:
                case TreeObjTypesEnum.SubUnhistoriedWireFrame:
                case TreeObjTypesEnum.UnhistoriedWireFrame: {
                        return "\uE5C9";
                    }
                case TreeObjTypesEnum.CurvatureGraph: {
                        return "\uED2A";
                    }
                case TreeObjTypesEnum.CurvatureCheckFolder: {
                        return "\uED80";
                    }
                case TreeObjTypesEnum.CurvatureCheckObject: {
                        return "\uED4C";
                    }
                case TreeObjTypesEnum.CurvatureFolder: {
                        return "\uED7F";
                    }
                case TreeObjTypesEnum.CurvatureExtremumPoint: {
                        return "\uE1A0";
                    }
                case TreeObjTypesEnum.CurvatureInflectionPoint: {
                        return "\uE1A0";
                    }
                case TreeObjTypesEnum.Curve2Projection: {
                        return "\uE1AF";
                    }
                // Six curve-pattern cases return one literal: the two CurveArray cases and the
                // four CurvePattern cases.
                case TreeObjTypesEnum.CurveArrayComponent: {
                        return "\uE01B";
                    }
                case TreeObjTypesEnum.CurveArrayPlacement3D: {
                        return "\uE01B";
                    }
                case TreeObjTypesEnum.CurveByLaw: {
                        return "\uE1AC";
                    }
                case TreeObjTypesEnum.CurveCrossing: {
                        return "\uE1B8";
                    }
                case TreeObjTypesEnum.CurvePattern3D: {
                        return "\uE01B";
                    }
                case TreeObjTypesEnum.CurvePatternAny: {
                        return "\uE01B";
                    }
                case TreeObjTypesEnum.CurvePatternBody: {
                        return "\uE01B";
                    }
                case TreeObjTypesEnum.CurvePatternFaces: {
                        return "\uE01B";
                    }
                // CutBySketchOperation and CutOperation share a literal, while CutByPlaneOperation
                // has another.
                case TreeObjTypesEnum.CutByPlaneOperation: {
                        return "\uE014";
                    }
                case TreeObjTypesEnum.CutBySketchOperation: {
                        return "\uE015";
                    }
                case TreeObjTypesEnum.CutEvolution: {
                        return "\uE024";
                    }
                case TreeObjTypesEnum.CutExtrusion: {
                        return "\uE022";
                    }
                case TreeObjTypesEnum.CutOperation: {
                        return "\uE015";
                    }
                case TreeObjTypesEnum.CutingCurveOperation: {
                        return "\uE1B0";
                    }
                case TreeObjTypesEnum.CutLoft: {
                        return "\uE025";
                    }
                case TreeObjTypesEnum.CutRevolve: {
                        return "\uE023";
                    }
                case TreeObjTypesEnum.Cylinder: {
                        return "\uEF06";
                    }
                case TreeObjTypesEnum.CVector3D: {
                        return "\uE1B9";
                    }
                // CWireFrame3D and UserObjectWireFrame3D share this literal. The unhistoried
                // wire-frame cases use a different one.
                case TreeObjTypesEnum.CWireFrame3D: {
                        return "\uF401";
                    }
                // The D3 unhistoried dimensions reuse the angular, diametral and radial literals
                // of their operation and sketch counterparts. The linear one instead has its own
                // literal, not the one shared by the other linear dimensions.
                case TreeObjTypesEnum.D3AngularUnhistoriedDimension: {
                        return "\uE3EB";
                    }
                // D3AxisObject does not use the axis literal shared by BaseCAxis and the CAxis
                // cases.
                case TreeObjTypesEnum.D3AxisObject: {
                        return "\uED21";
                    }
                case TreeObjTypesEnum.D3BaseObject: {
                        return "\uE2E9";
                    }
                // D3Leader, D3BrandLeader, D3MarkLeader, D3PositionLeader and D3LeaderDimension
                // each get a different literal.
                case TreeObjTypesEnum.D3BrandLeader: {
                        return "\uE2EB";
                    }
                case TreeObjTypesEnum.D3DiametralUnhistoriedDimension: {
                        return "\uE3E7";
                    }
                case TreeObjTypesEnum.D3Leader: {
                        return "\uE2EA";
                    }
                case TreeObjTypesEnum.D3LinearUnhistoriedDimension: {
                        return "\uE3E6";
                    }
                case TreeObjTypesEnum.D3MarkLeader: {
                        return "\uE2EC";
                    }
                case TreeObjTypesEnum.D3PositionLeader: {
                        return "\uE2ED";
                    }
                case TreeObjTypesEnum.D3RadialUnhistoriedDimension: {
                        return "\uE3E8";
                    }
                case TreeObjTypesEnum.D3Rough: {
                        return "\uE2E8";
                    }
                case TreeObjTypesEnum.D3SpecRough: {
                        return "\uE5C3";
                    }
                case TreeObjTypesEnum.D3Tolerance: {
                        return "\uE2EE";
                    }
                case TreeObjTypesEnum.DerivativeArrayComponent: {
                        return "\uE01F";
                    }
                case TreeObjTypesEnum.DesTable3D: {
                        return "\uE321";
                    }
                case TreeObjTypesEnum.DesText3D: {
                        return "\uE320";
                    }
                // PartInstance falls back to this plain-part literal, and PartInstanceMirror falls
                // back to the Detail3DMirror literal below.
                case TreeObjTypesEnum.Detail3D: {
                        return "\uF70F";
                    }
                case TreeObjTypesEnum.Detail3DMirror: {
                        return "\uE586";
                    }
                case TreeObjTypesEnum.Detail3DVision: {
                        return "\uEEC2";
                    }
                case TreeObjTypesEnum.DeviationCheckFolder: {
                        return "\uEEFC";
                    }
                // D3DiametralUnhistoriedDimension, OperationDiametricDimension and
                // SketchDiametricDimension return the same literal as this case.
                case TreeObjTypesEnum.DiametrDimensionObject: {
                        return "\uE3E7"; //DiametralUnhistoriedDimension
                    }
                case TreeObjTypesEnum.DistanceAngleMeasurement: {
                        return "\uE4AD";
                    }
                case TreeObjTypesEnum.DraftFromEdges: {
                        return "\uEEAB";
                    }
                case TreeObjTypesEnum.DraftOperation: {
                        return "\uE012";
                    }
                case TreeObjTypesEnum.EdgeLengthMeasurement: {
                        return "\uE4A7";
                    }
                case TreeObjTypesEnum.EvolutionSurface: {
                        return "\uE1E3";
                    }
                case TreeObjTypesEnum.ExtrusionSurface: {
                        return "\uE1E1";
                    }
                case TreeObjTypesEnum.ExtensionCurve: {
                        return "\uEE9D";
                    }
                case TreeObjTypesEnum.ExternalReferenceObj: {
                        return "\uEDF0";
                    }
                // The face-editing cases, from FacesCopySubElement through FilletChanger, each
                // return a literal of their own.
                case TreeObjTypesEnum.FacesCopySubElement: {
                        return "\uEF3F";
                    }
                case TreeObjTypesEnum.FaceLift: {
                        return "\uE5C5";
                    }
                case TreeObjTypesEnum.FaceMover: {
                        return "\uEDD2";
                    }
                case TreeObjTypesEnum.FaceRemover: {
                        return "\uE1F1";
                    }
                case TreeObjTypesEnum.FaceReplacer: {
                        return "\uEEF4";
                    }
                case TreeObjTypesEnum.FaceResizer: {
                        return "\uEF27";
                    }
                case TreeObjTypesEnum.FilletChanger: {
                        return "\uEEDC";
                    }
                case TreeObjTypesEnum.FilletCurveOperation: {
                        return "\uE1AD";
                    }
                case TreeObjTypesEnum.FilletOperation: {
                        return "\uE009";
                    }
                case TreeObjTypesEnum.FilletSurfaceOperation: {
                        return "\uEEAE";
                    }
                // FolderBranch, PostBuildFolder and RelatinFolder share one literal.
                case TreeObjTypesEnum.FolderBranch: {
                        return "\uF70A";
                    }
                case TreeObjTypesEnum.FullFilletOperation: {
                        return "\uECBF";
                    }
                case TreeObjTypesEnum.GravityCenterPoint: {
                        return "\uE1A0";
                    }
                // With sk_1, a fragment shows the sketch literal. Any other modifier gives a
                // fragment literal that GrSheet does not share.
                case TreeObjTypesEnum.GrFragment: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uE2A7";
                        }
                        return "\uF713";
                    }
                case TreeObjTypesEnum.GrSheet: {
                        return "\uF712";
                    }
                case TreeObjTypesEnum.HoleOper3D: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_1: {
                                    return "\uE00D";
                                }
                            case TreeObjModEnum.sk_2: {
                                    return "\uE00C";
                                }
                            case TreeObjModEnum.sk_3: {
                                    return "\uE00E";
                                }

                            case TreeObjModEnum.sk_4: {
                                    return "\uE00F";
                                }

                            case TreeObjModEnum.sk_5: {
                                    return "\uE010";
                                }

                            default:
                                return "\uE00B";
                        }
                    }
                // This section has no modifier switch and always returns the sk_5 literal of
                // HoleOper3D.
                case TreeObjTypesEnum.HoleOperFrg: {
                        return "\uE010";
                    }
                case TreeObjTypesEnum.ImportingInstance: {
                        return "\uED24";
                    }
                case TreeObjTypesEnum.ImportedDesignation: {
                        return "\uEDD0";
                    }
                // ImportedSurface and ImportedSurfaceOper return the same literal.
                case TreeObjTypesEnum.ImportedSurface: {
                        return "\uE1E0";
                    }
                case TreeObjTypesEnum.ImportedSurfaceOper: {
                        return "\uE1E0";
                    }
                // IsoParamCurve and IsoParamSubCurve share a literal, while IsoParamCurvesSet has
                // its own.
                case TreeObjTypesEnum.IsoParamCurve: {
                        return "\uE1B3";
                    }
                case TreeObjTypesEnum.IsoParamCurvesSet: {
                        return "\uE1B4";
                    }
                case TreeObjTypesEnum.IsoParamSubCurve: {
                        return "\uE1B3";
                    }
                // Returns the same literal as the WARNING case near the end of the switch.
                case TreeObjTypesEnum.ItDoNotKnowWhat: {
                        return "\uE571";
                    }
                // LayoutComponentContainer and WoodenBranchLayoutComponent return the same
                // literal.
                case TreeObjTypesEnum.LayoutComponentContainer: {
                        return "\uE5B1";
                    }
                case TreeObjTypesEnum.LiftingThread: {
                        return "\uE2E0";
                    }
                // Four linear dimensions share this literal: LinearDimensionObject,
                // LinearDimensionObjectOnPlanar, OperationLinearDimension and
                // SketchLinearDimension. The broken and unhistoried linear variants do not.
                case TreeObjTypesEnum.LinearDimensionObject: {
                        return "\uE3E1";
                    }
                case TreeObjTypesEnum.LinearDimensionObjectOnPlanar: {
                        return "\uE3E1";
                    }
                case TreeObjTypesEnum.LineSegment3D: {
                        return "\uE1A5";
                    }
                case TreeObjTypesEnum.LocalCAxis: {
                        return "\uE2AF";
                    }
                case TreeObjTypesEnum.LocalCPlacement: {
                        return "\uE4AC";
                    }
                case TreeObjTypesEnum.LocalCPlane: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.LocationSketch: {
                        return "\uE2A7";
                    }
                case TreeObjTypesEnum.LoftSurface: {
                        return "\uE1E4";
                    }
                case TreeObjTypesEnum.MdCommandLayersGroup: {
                        return "\uE5CF";
                    }
                // Stacked labels tie each Md layer type to a WoodenBranch counterpart. Dynamic
                // groups pair with the filter here, layers pair with layers below, and static
                // groups pair with WoodenBranchLayersGroup further on.
                case TreeObjTypesEnum.MdDynamicLayersGroup:
                case TreeObjTypesEnum.WoodenBranchLayersFilter: {
                        return "\uE85A";
                    }
                case TreeObjTypesEnum.MdFolderFeature: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_1: {
                                    return "\uE5C2";
                                }

                            case TreeObjModEnum.sk_2: {
                                    return "\uE5C1";
                                }

                            case TreeObjModEnum.sk_3: {
                                    return "\uE900";
                                }

                            case TreeObjModEnum.sk_4: {
                                    return "\uE89F";
                                }

                            default:
                                return "\uE5C0";
                        }
                    }
                // sk_1 chooses one literal and every other modifier the other. No other case in
                // the switch returns either of them.
                case TreeObjTypesEnum.MdInsertFragment: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uE951";
                        }
                        return "\uE601";
                    }
                case TreeObjTypesEnum.MdInsertView: {
                        return "\uE461";
                    }
                // Both labels read TreeObjMod from the same avatar, so an MdLayer and a
                // WoodenBranchLayer with equal modifiers always return the same string.
                case TreeObjTypesEnum.MdLayer:
                case TreeObjTypesEnum.WoodenBranchLayer: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uE89E";
                        }
                        return "\uE858";
                    }
                // MdLayer3D ignores the modifier and shares neither of the MdLayer literals.
                case TreeObjTypesEnum.MdLayer3D: {
                        return "\uE5B3";
                    }
                case TreeObjTypesEnum.MdLocalSection: {
                        return "\uE5B5";
                    }
                case TreeObjTypesEnum.MdMacroObj: {
                        return "\uE5B6";
                    }
                case TreeObjTypesEnum.MdRaster: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uE857";
                        }
                        return "\uE602";
                    }
                // Matches SpcSheetLayoutFeature exactly: both return the same two literals on the
                // same sk_1 test, so keeping them alike means editing both sections.
                case TreeObjTypesEnum.MdSheetLayout: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uE84C";
                        }
                        return "\uE84B";
                    }
                // Returns the same literal as SpcLayoutGroupFeature.
                case TreeObjTypesEnum.MdSheetLayoutGroupFeature: {
                        return "\uE950";
                    }
                case TreeObjTypesEnum.MdStaticLayersGroup:
                case TreeObjTypesEnum.WoodenBranchLayersGroup: {
                        return "\uE85B";
                    }
                // Shares both outcomes with MdUserSheetView, the sk_1 literal and the fallback
                // literal. Only MdUserSheetView has an extra result for sk_2.
                case TreeObjTypesEnum.MdSystemSheetView: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uE901";
                        }
                        return "\uE5B8";
                    }
                case TreeObjTypesEnum.MdUserSheetView: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_1: {
                                    return "\uE901";
                                }

                            case TreeObjModEnum.sk_2: {
                                    return "\uECCF";
                                }

                            default:
                                return "\uE5B8";
                        }
                    }
                // The five MeshArray cases and MeshPattern return one literal. MeshDeviation and
                // MeshObject3D differ, and WoodenBranchMeshObject differs from MeshObject3D.
                case TreeObjTypesEnum.MeshArrayAny: {
                        return "\uE019";
                    }
                case TreeObjTypesEnum.MeshArrayBody: {
                        return "\uE019";
                    }
                case TreeObjTypesEnum.MeshArrayComponent: {
                        return "\uE019";
                    }
                case TreeObjTypesEnum.MeshArrayFaces: {
                        return "\uE019";
                    }
                case TreeObjTypesEnum.MeshArrayPlacement3D: {
                        return "\uE019";
                    }
                case TreeObjTypesEnum.MeshDeviation: {
                        return "\uEF39";
                    }
                case TreeObjTypesEnum.MeshObject3D: {
                        return "\uEE37";
                    }
                case TreeObjTypesEnum.MeshPattern: {
                        return "\uE019";
                    }
                // Six mirror cases share this literal: MirrorArrayFaces, MirrorArrayPlacement3D,
                // MirrorCopyAllOperation, MirrorCopyOperation, MirrorPattern and MirrorArrayBody.
                // MirrorDetailOperation uses the BilletOperationMirror literal instead.
                case TreeObjTypesEnum.MirrorArrayFaces: {
                        return "\uE01E";
                    }
                case TreeObjTypesEnum.MirrorArrayPlacement3D: {
                        return "\uE01E";
                    }
                case TreeObjTypesEnum.MirrorCopyAllOperation: {
                        return "\uE01E";
                    }
                case TreeObjTypesEnum.MirrorCopyOperation: {
                        return "\uE01E";
                    }
                case TreeObjTypesEnum.MirrorDetailOperation: {
                        return "\uE5CE";
                    }
                case TreeObjTypesEnum.MirrorPattern: {
                        return "\uE01E";
                    }
                case TreeObjTypesEnum.MirrorArrayBody: {
                        return "\uE01E";
                    }
                case TreeObjTypesEnum.MoldCavityOperation: {
                        return "\uE020";
                    }
                case TreeObjTypesEnum.MtCamGear: {
                        return "\uE529";
                    }
                case TreeObjTypesEnum.MtMateConstraint: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_1: {
                                    return "\uE520";
                                }

                            case TreeObjModEnum.sk_2: {
                                    return "\uE521";
                                }

                            case TreeObjModEnum.sk_3: {
                                    return "\uE524";
                                }

                            case TreeObjModEnum.sk_4: {
                                    return "\uE525";
                                }

                            case TreeObjModEnum.sk_5: {
                                    return "\uE522";
                                }

                            case TreeObjModEnum.sk_6: {
                                    return "\uE523";
                                }

                            case TreeObjModEnum.sk_11: {
                                    return "\uE52A";
                                }

                            case TreeObjModEnum.sk_14:
                            case TreeObjModEnum.sk_1_0: {
                                    return "\uE52C";
                                }

                            case TreeObjModEnum.sk_1_5: {
                                    return "\uEE69";
                                }

                            case TreeObjModEnum.sk_1_6: {
                                    return "\uEE6A";
                                }


                            default:
                                return "\uE526";
                        }
                    }
                // MtMateGroup, WoodenBranchMateGroup and the default of MtMechanicalGear share
                // this literal.
                case TreeObjTypesEnum.MtMateGroup: {
                        return "\uE52B";
                    }
                // There is no sk_1 label. sk_1, like any modifier other than sk_2 and sk_3, falls
                // to the default and gets the mate-group literal.
                case TreeObjTypesEnum.MtMechanicalGear: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_2: {
                                    return "\uE527";
                                }
                            case TreeObjModEnum.sk_3: {
                                    return "\uE528";
                                }

                            default:
                                return "\uE52B";
                        }
                    }
                case TreeObjTypesEnum.MultiSplines: {
                        return "\uE1AB";
                    }
                case TreeObjTypesEnum.MutualDeviation: {
                        return "\uE4AF";
                    }
                // NurbsByCloudSurfOper, NurbsByCurvesSurfOper and NurbsByPointsSurfOper each
                // return a different literal.
                case TreeObjTypesEnum.NurbsByCloudSurfOper: {
                        return "\uE1E9";
                    }
                case TreeObjTypesEnum.NurbsByCurvesSurfOper: {
                        return "\uE1E7";
                    }
                case TreeObjTypesEnum.NurbsByPointsSurfOper: {
                        return "\uE1E8";
                    }
                case TreeObjTypesEnum.NestingFolder: {
                        return "\uED30";
                    }
                case TreeObjTypesEnum.OffsetCPlane: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.OffsetCurve3D: {
                        return "\uE1B1";
                    }
                case TreeObjTypesEnum.OffsetSurface: {
                        return "\uE1EB";
                    }
                case TreeObjTypesEnum.OperationAngularDimension: {
                        return "\uE3EB";
                    }
                case TreeObjTypesEnum.OperationDiametricDimension: {
                        return "\uE3E7";
                    }
                case TreeObjTypesEnum.OperationDimension3D: {
                        return "\uE5AD";
                    }
                case TreeObjTypesEnum.OperationLinearDimension: {
                        return "\uE3E1";
                    }
                case TreeObjTypesEnum.OperationRadialDimension: {
                        return "\uE3E8";
                    }
                case TreeObjTypesEnum.OutLineCurve: {
                        return "\uE1B5";
                    }
                // PartEdge, PartFace and PartVertex each have their own literal.
                case TreeObjTypesEnum.PartEdge: {
                        return "\uE2A2";
                    }
                case TreeObjTypesEnum.PartFace: {
                        return "\uE2A1";
                    }
                case TreeObjTypesEnum.PartInstance: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_1: {
                                    return "\uE164";
                                }

                            case TreeObjModEnum.sk_2: {
                                    return "\uE58C";
                                }

                            case TreeObjModEnum.sk_4:
                            case TreeObjModEnum.sk_5: {
                                    return "\uE5A3";
                                }

                            default:
                                return "\uF70F";
                        }
                    }
                case TreeObjTypesEnum.PartInstanceMirror: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_1: {
                                    return "\uE587";
                                }

                            case TreeObjModEnum.sk_2: {
                                    return "\uE58D";
                                }

                            case TreeObjModEnum.sk_3: {
                                    return "\uE586";
                                }

                            case TreeObjModEnum.sk_4:
                            case TreeObjModEnum.sk_5: {
                                    return "\uE5A3";
                                }

                            case TreeObjModEnum.sk_6: {
                                    return "\uE5C8";
                                }

                            case TreeObjModEnum.sk_7: {
                                    return "\uE586";
                                }

                            case TreeObjModEnum.sk_8:
                            case TreeObjModEnum.sk_9: {
                                    return "\uE5A4";
                                }

                            default:
                                return "\uE586";
                        }
                    }
                // PartMacro, MdMacroObj and WoodenBranchMacro each return a different literal.
                case TreeObjTypesEnum.PartMacro: {
                        return "\uF71D";
                    }
                case TreeObjTypesEnum.PartVertex: {
                        return "\uE2A3";
                    }
                case TreeObjTypesEnum.PatchSurfOperation: {
                        return "\uE1E5";
                    }
                case TreeObjTypesEnum.PlaneByPlaneCurve: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.PlaneTangentAtPoint: {
                        return "\uE2AE";
                    }
                case TreeObjTypesEnum.PointCurve: {
                        return "\uE1A0";
                    }
                case TreeObjTypesEnum.PointsArrayFromFile: {
                        return "\uE1A3";
                    }
                case TreeObjTypesEnum.PointsArrayOnCurve: {
                        return "\uE1A1";
                    }
                case TreeObjTypesEnum.PointsArrayOnSurface: {
                        return "\uE1A2";
                    }
                case TreeObjTypesEnum.PostBuildFolder: {
                        return "\uF70A";
                    }
                case TreeObjTypesEnum.ProjectionCurve: {
                        return "\uE1B7";
                    }
                case TreeObjTypesEnum.RadiusDimensionObject: {
                        return "\uE3E8";
                    }
                case TreeObjTypesEnum.RangingOperation: {
                        return "\uE017";
                    }
                case TreeObjTypesEnum.RelatinFolder: {
                        return "\uF70A";
                    }
                case TreeObjTypesEnum.RemoveShellThreadOper: {
                        return "\uEEDB";
                    }
                case TreeObjTypesEnum.RestoredSurface: {
                        return "\uED36";
                    }
                case TreeObjTypesEnum.RevolveSurface: {
                        return "\uE1E2";
                    }
                case TreeObjTypesEnum.RibOperation: {
                        return "\uE011";
                    }
                case TreeObjTypesEnum.RuledSurfaceOperation: {
                        return "\uE1E6";
                    }
                case TreeObjTypesEnum.SectionAnalysis: {
                        return "\uED9F";
                    }
                case TreeObjTypesEnum.SewSurface: {
                        return "\uE1F0";
                    }
                case TreeObjTypesEnum.ShellOperation: {
                        return "\uE013";
                    }
                case TreeObjTypesEnum.ShellThread: {
                        return "\uE597";
                    }
                // Each sheet-metal case returns its own literal, with one exception:
                // ShMtBendUnfold shares its literal with WoodenBranchUnfold.
                case TreeObjTypesEnum.ShMtBaseExtrusion: {
                        return "\uE360";
                    }
                case TreeObjTypesEnum.ShMtBend: {
                        return "\uE362";
                    }
                case TreeObjTypesEnum.ShMtBendBended: {
                        return "\uE36B";
                    }
                case TreeObjTypesEnum.ShMtBendHook: {
                        return "\uE365";
                    }
                case TreeObjTypesEnum.ShMtBendLine: {
                        return "\uE364";
                    }
                case TreeObjTypesEnum.ShMtBendObject: {
                        return "\uE5B9";
                    }
                case TreeObjTypesEnum.ShMtBendStraighten: {
                        return "\uE36A";
                    }
                case TreeObjTypesEnum.ShMtBendUnfold: {
                        return "\uE36D";
                    }
                case TreeObjTypesEnum.ShMtClosedCorner: {
                        return "\uE369";
                    }
                case TreeObjTypesEnum.ShMtClosingPressForming: {
                        return "\uE36F";
                    }
                case TreeObjTypesEnum.ShMtCombinedBend: {
                        return "\uE363";
                    }
                case TreeObjTypesEnum.ShMtConvertFromBody: {
                        return "\uEDBB";
                    }
                case TreeObjTypesEnum.ShMtCut: {
                        return "\uE367";
                    }
                case TreeObjTypesEnum.ShMtFlanging: {
                        return "\uED3E";
                    }
                case TreeObjTypesEnum.ShMtHole: {
                        return "\uE366";
                    }
                case TreeObjTypesEnum.ShMtJalousie: {
                        return "\uE370";
                    }
                case TreeObjTypesEnum.ShMtLinearRuledOperation: {
                        return "\uE5BA";
                    }
                case TreeObjTypesEnum.ShMtOpeningPressForming: {
                        return "\uE36E";
                    }
                case TreeObjTypesEnum.ShMtPlate: {
                        return "\uE368";
                    }
                case TreeObjTypesEnum.ShMtPunchOp: {
                        return "\uED70";
                    }
                case TreeObjTypesEnum.ShMtRib: {
                        return "\uECBE";
                    }
                case TreeObjTypesEnum.ShMtRuledOperation: {
                        return "\uE361";
                    }
                case TreeObjTypesEnum.ShMtShoulder: {
                        return "\uE371";
                    }
                case TreeObjTypesEnum.Sketch: {
                        return "\uE2A7";
                    }
                case TreeObjTypesEnum.SketchAngularDimension: {
                        return "\uE3EB";
                    }
                case TreeObjTypesEnum.SketchArcDimension: {
                        return "\uE3F0";
                    }
                // The five SketchArray cases and SketchPattern return one literal.
                case TreeObjTypesEnum.SketchArrayAny: {
                        return "\uE01C";
                    }
                case TreeObjTypesEnum.SketchArrayBody: {
                        return "\uE01C";
                    }
                case TreeObjTypesEnum.SketchArrayComponent: {
                        return "\uE01C";
                    }
                case TreeObjTypesEnum.SketchArrayFaces: {
                        return "\uE01C";
                    }
                case TreeObjTypesEnum.SketchArrayPlacement3D: {
                        return "\uE01C";
                    }
                // The broken sketch dimensions use literals that the plain sketch dimensions do
                // not.
                case TreeObjTypesEnum.SketchBrokenAngularDimension: {
                        return "\uE3EF";
                    }
                case TreeObjTypesEnum.SketchBrokenLinearDimension: {
                        return "\uE3E5";
                    }
                case TreeObjTypesEnum.SketchBrokenRadialDimension: {
                        return "\uE3E9";
                    }
                case TreeObjTypesEnum.SketchDiametricDimension: {
                        return "\uE3E7";
                    }
                // SketchDimension3D and OperationDimension3D differ from each other and from the
                // specific dimension kinds.
                case TreeObjTypesEnum.SketchDimension3D: {
                        return "\uE5AE";
                    }
                case TreeObjTypesEnum.SketchLinearDimension: {
                        return "\uE3E1";
                    }
                case TreeObjTypesEnum.SketchPattern: {
                        return "\uE01C";
                    }
                case TreeObjTypesEnum.SketchRadialDimension: {
                        return "\uE3E8";
                    }
                case TreeObjTypesEnum.SpcDocumentHost: {
                        return "\uF715";
                    }
                case TreeObjTypesEnum.SpcLayoutGroupFeature: {
                        return "\uE950";
                    }
                case TreeObjTypesEnum.SpcSheetLayoutFeature: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uE84C";
                        }
                        return "\uE84B";
                    }
                case TreeObjTypesEnum.Sphere: {
                        return "\uEF07";
                    }
                // sk_1 selects the first spiral literal, and every other value, undeclared ones
                // included, takes the second.
                case TreeObjTypesEnum.SpiralConic: {
                        if((TreeObjModEnum)avatar.TreeObjMod == TreeObjModEnum.sk_1) {
                            return "\uE1A8";
                        }
                        return "\uE1A7";
                    }
                case TreeObjTypesEnum.SplineOnSurface: {
                        return "\uE1B6";
                    }
                case TreeObjTypesEnum.SplitLineOperation: {
                        return "\uE1ED";
                    }
                case TreeObjTypesEnum.SplitSolidOp: {
                        return "\uEDA9";
                    }
                case TreeObjTypesEnum.SubElement: {
                        return "\uE5A6";
                    }
                case TreeObjTypesEnum.SubElementArrayComp: {
                        return "\uE5A9";
                    }
                case TreeObjTypesEnum.SurfaceBodyOperation: {
                        return "\uE006";
                    }
                case TreeObjTypesEnum.SymbolicThread: {
                        return "\uE2E0";
                    }
                case TreeObjTypesEnum.SymbolicThreadCopy: {
                        return "\uE2E0";
                    }
                // The five TableArray cases and TablePattern return one literal.
                case TreeObjTypesEnum.TableArrayAny: {
                        return "\uE01D";
                    }
                case TreeObjTypesEnum.TableArrayBody: {
                        return "\uE01D";
                    }
                case TreeObjTypesEnum.TableArrayFaces: {
                        return "\uE01D";
                    }
                case TreeObjTypesEnum.TableArrayComponent: {
                        return "\uE01D";
                    }
                case TreeObjTypesEnum.TableArrayPlacement3D: {
                        return "\uE01D";
                    }
                case TreeObjTypesEnum.TablePattern: {
                        return "\uE01D";
                    }
                case TreeObjTypesEnum.TrimmedCurveOperation: {
                        return "\uE1B0";
                    }
                case TreeObjTypesEnum.TruncationSurface: {
                        return "\uE1EC";
                    }
                case TreeObjTypesEnum.UnhistoriedConstrPlane: {
                        return "\uE2AE";
                    }
                // UnHistoriedOperation and UnHistoriedSubOperation share one literal.
                // UnHistoriedSubSurface instead uses the sk_1 literal of BodySubObject.
                case TreeObjTypesEnum.UnHistoriedOperation: {
                        return "\uE596";
                    }
                case TreeObjTypesEnum.UnhistoriedCurveWithSubObjects: {
                        return "\uE5C9";
                    }
                case TreeObjTypesEnum.UnHistoriedSubCurve: {
                        return "\uE5C9";
                    }
                case TreeObjTypesEnum.UnhistoriedSubCurveWithSubObjects: {
                        return "\uE5C9";
                    }
                case TreeObjTypesEnum.UnHistoriedSubOperation: {
                        return "\uE596";
                    }
                case TreeObjTypesEnum.UnHistoriedSubSurface: {
                        return "\uEB27";
                    }
                case TreeObjTypesEnum.UnhistoriedThread: {
                        return "\uE2E0";
                    }
                case TreeObjTypesEnum.UnionComponentsOperation: {
                        return "\uE021";
                    }
                // The three UserDesignation cases return the same literal, while
                // UserObjectOperation has another.
                case TreeObjTypesEnum.UserDesignationCompObj: {
                        return "\uEB77";
                    }
                case TreeObjTypesEnum.UserDesignationFolder: {
                        return "\uEB77";
                    }
                case TreeObjTypesEnum.UserDesignationObject3D: {
                        return "\uEB77";
                    }
                case TreeObjTypesEnum.UserObjectOperation: {
                        return "\uE59B";
                    }
                case TreeObjTypesEnum.UserObjectWireFrame3D: {
                        return "\uF401";
                    }
                case TreeObjTypesEnum.ViewTechnicalDemand: {
                        return "\uEE76";
                    }
                case TreeObjTypesEnum.WoodenBranchAuxGeometry: {
                        return "\uE227";
                    }
                // WoodenBranchBodies and WoodenBranchSameBodies share this section, and
                // WoodenBranchBody with sk_3 returns the same literal.
                case TreeObjTypesEnum.WoodenBranchBodies:
                case TreeObjTypesEnum.WoodenBranchSameBodies: {
                        return "\uE598";
                    }
                case TreeObjTypesEnum.WoodenBranchBody: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_1: {
                                    return "\uE59A";
                                }

                            case TreeObjModEnum.sk_2: {
                                    return "\uE599";
                                }

                            case TreeObjModEnum.sk_3: {
                                    return "\uE598";
                                }

                            default:
                                return "\uE597";
                        }
                    }
                case TreeObjTypesEnum.WoodenBranchBodyInstance: {
                        return "\uE59C";
                    }
                // sk_2 returns the same literal as PartInstanceMirror with sk_1. The other three
                // named modifiers and the default use literals found nowhere else in the switch.
                case TreeObjTypesEnum.WoodenBranchComponent: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_1: {
                                    return "\uE58A";
                                }

                            case TreeObjModEnum.sk_2: {
                                    return "\uE587";
                                }

                            case TreeObjModEnum.sk_3: {
                                    return "\uE595";
                                }

                            case TreeObjModEnum.sk_4: {
                                    return "\uE58E";
                                }

                            default:
                                return "\uE5A8";
                        }
                    }
                case TreeObjTypesEnum.WoodenBranchCopyGeometry: {
                        return "\uE593";
                    }
                case TreeObjTypesEnum.WoodenBranchCurve: {
                        return "\uE5A1";
                    }
                case TreeObjTypesEnum.WoodenBranchExcludedObjects: {
                        return "\uE592";
                    }
                case TreeObjTypesEnum.WoodenBranchExternalRefs: {
                        return "\uEECB";
                    }
                // Returns the same literal as MdFolderFeature with sk_3.
                case TreeObjTypesEnum.WoodenBranchLayersFolder: {
                        return "\uE900";
                    }
                case TreeObjTypesEnum.WoodenBranchLayoutComponent: {
                        return "\uE5B1";
                    }
                case TreeObjTypesEnum.WoodenBranchMacro: {
                        return "\uE594";
                    }
                case TreeObjTypesEnum.WoodenBranchMateGroup: {
                        return "\uE52B";
                    }
                case TreeObjTypesEnum.WoodenBranchMeasurements: {
                        return "\uE5A5";
                    }
                case TreeObjTypesEnum.WoodenBranchMeshObject: {
                        return "\uEE38";
                    }
                case TreeObjTypesEnum.WoodenBranchSameMates: {
                        return "\uE5A0";
                    }
                case TreeObjTypesEnum.WoodenBranchSelfComponent: {
                        return "\uE59F";
                    }
                case TreeObjTypesEnum.WoodenBranchShellSurface: {
                        return "\uE5BF";
                    }
                case TreeObjTypesEnum.WoodenBranchSketch: {
                        return "\uE5A2";
                    }
                case TreeObjTypesEnum.WoodenBranchSurface: {
                        return "\uE59D";
                    }
                case TreeObjTypesEnum.WoodenBranchSymbolic: {
                        return "\uE5A7";
                    }
                case TreeObjTypesEnum.WoodenBranchSameComponent: {
                        switch ((TreeObjModEnum)avatar.TreeObjMod) {
                            case TreeObjModEnum.sk_1: {
                                    return "\uE5CA";
                                }

                            case TreeObjModEnum.sk_2: {
                                    return "\uE58F";
                                }

                            case TreeObjModEnum.sk_3: {
                                    return "\uE58B";
                                }

                            case TreeObjModEnum.sk_4: {
                                    return "\uE59E";
                                }

                            case TreeObjModEnum.sk_5: {
                                    return "\uE2B1";
                                }

                            case TreeObjModEnum.sk_6: {
                                    return "\uED37";
                                }

                            default:
                                return "\uE588";
                        }
                    }
                case TreeObjTypesEnum.WoodenBranchSystem: {
                        return "\uE5AF";
                    }
                case TreeObjTypesEnum.WoodenBranchUnfold: {
                        return "\uE36D";
                    }
                case TreeObjTypesEnum.UnwrappedCurve: {
                        return "\uEE56"; //Развертка
                    }
                case TreeObjTypesEnum.WrappedCurve: {
                        return "\uEE55"; //Сгибание
                    }
                // ZoneCoordPar, ZoneFreePar and ZoneObjectPar share one literal, while
                // ZoneDivision has its own.
                case TreeObjTypesEnum.ZoneCoordPar: {
                        return "\uE2B0";
                    }
                case TreeObjTypesEnum.ZoneDivision: {
                        return "\uE5C4";
                    }
                case TreeObjTypesEnum.ZoneFreePar: {
                        return "\uE2B0";
                    }
                case TreeObjTypesEnum.ZoneObjectPar: {
                        return "\uE2B0";
                    }
                case TreeObjTypesEnum.D3LeaderDimension: {
                        return "\uF409";
                    }
                // Returns the axis literal shared by BaseCAxis and the other axis cases.
                case TreeObjTypesEnum.CSubFoldLine: {
                        return "\uE2AF";
                    }
                // Returns the same literal as ItDoNotKnowWhat.
                case TreeObjTypesEnum.WARNING: {
                        return "\uE571";
                    }
                // TEXT_DOCUMENT, SHEETS and SHEETS_BREAK each have a literal of their own, and
                // SpcDocumentHost uses yet another.
                case TreeObjTypesEnum.TEXT_DOCUMENT: {
                        return "\uF714";
                    }
                case TreeObjTypesEnum.SHEETS: {
                        return "\uEB74";
                    }
                case TreeObjTypesEnum.SHEETS_BREAK: {
                        return "\uEB73";
                    }

                // Undefined shares the default section, so it gets the same result as any unlisted
                // type or undeclared value. The resource is looked up through Application.Current
                // on every such call. The explicit string cast throws InvalidCastException if the
                // DefaultIcon entry holds a non-string object.
                case TreeObjTypesEnum.Undefined:
                default:
                    return (string)Application.Current.Resources["DefaultIcon"];
            }
        }


        /// <summary>
        /// Returns null for every input, whatever the target types. Many types and modifiers share
        /// a literal, so a glyph string cannot name one type and modifier pair.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            return null;
        }

    }
}
