using System.ComponentModel.DataAnnotations;
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of input mesh element types used in CubusCC.
    /// @apidoc S-02-05-01 - Enumeration of mesh element types.
    /// </summary>
    public enum FeType
    {
        /// <summary>
        /// No Display or Inp attribute, so this default value has no label and no solver keyword;
        /// it stands for an unset element type.
        /// </summary>
        None,

        /// <summary>
        /// Volume element - eight-node hexahedral - displacement model
        /// </summary>
        [Display(Name = "CCIsoBrick8")]
        [InpAttribute(Name = "CCIsoBrick<xxxxxxxx>")]
        CCIsoBrick8x,

        /// <summary>
        /// Volume element - eight-node hexahedral - displacement model - Gauss Integration Scheme
        /// </summary>
        [Display(Name = "CCIsoBrickGauss8")]
        [InpAttribute(Name = "CCIsoBrickGauss<xxxxxxxx>")]
        CCIsoBrickGauss8x,

        /// <summary>
        /// Volume element - twenty-node hexahedral - displacement model
        /// </summary>
        [Display(Name = "CCIsoBrick20")]
        [InpAttribute(Name = "CCIsoBrick<xxxxxxxxxxxxxxxxxxxx>")]
        CCIsoBrick20x,

        /// <summary>
        /// Volume element - twenty-node hexahedral - displacement model - Gauss Integration Scheme
        /// </summary>
        [Display(Name = "CCIsoBrickGauss20")]
        [InpAttribute(Name = "CCIsoBrickGauss<xxxxxxxxxxxxxxxxxxxx>")]
        CCIsoBrickGauss20x,

        /// <summary>
        /// Volume element - six-node pentahedral - displacement model
        /// </summary>
        [Display(Name = "CCIsoWedge6")]
        [InpAttribute(Name = "CCIsoWedge<xxxxxx>")]
        CCIsoWedge6x,

        /// <summary>
        /// Volume element - six-node pentahedral - displacement model - Gauss Integration Scheme
        /// </summary>
        [Display(Name = "CCIsoWedgeGauss6")]
        [InpAttribute(Name = "CCIsoWedgeGauss<xxxxxx>")]
        CCIsoWedgeGauss6x,

        /// <summary>
        /// Volume element - fifteen-node pentahedral - displacement model
        /// </summary>
        [Display(Name = "CCIsoWedge15")]
        [InpAttribute(Name = "CCIsoWedge<xxxxxxxxxxxxxxx>")]
        CCIsoWedge15x,

        /// <summary>
        /// Volume element - fifteen-node pentahedral - displacement model - Gauss Integration Scheme
        /// </summary>
        [Display(Name = "CCIsoWedgeGauss15")]
        [InpAttribute(Name = "CCIsoWedgeGauss<xxxxxxxxxxxxxxx>")]
        CCIsoWedgeGauss15x,

        /// <summary>
        /// Volume element - four-node tetrahedral - displacement model
        /// </summary>
        [Display(Name = "CCIsoTetra4")]
        [InpAttribute(Name = "CCIsoTetra<xxxx>")]
        CCIsoTetra4x,

        /// <summary>
        /// Volume element - four-node tetrahedral - displacement model - Gauss Integration Scheme
        /// </summary>
        [Display(Name = "CCIsoTetraGauss4")]
        [InpAttribute(Name = "CCIsoTetraGauss<xxxx>")]
        CCIsoTetraGauss4x,

        /// <summary>
        /// Volume element - ten-node tetrahedral - displacement model
        /// </summary>
        [Display(Name = "CCIsoTetra10")]
        [InpAttribute(Name = "CCIsoTetra<xxxxxxxxxx>")]
        CCIsoTetra10x,

        /// <summary>
        /// Volume element - ten-node tetrahedral - displacement model - Gauss Integration Scheme
        /// </summary>
        [Display(Name = "CCIsoTetraGauss10")]
        [InpAttribute(Name = "CCIsoTetraGauss<xxxxxxxxxx>")]
        CCIsoTetraGauss10x,

        /// <summary>
        /// Plane element - three-node triangular - displacement model
        /// </summary>
        [Display(Name = "CCIsoTriangle3")]
        [InpAttribute(Name = "CCIsoTriangle<xxx>")]
        CCIsoTriangle3x,

        /// <summary>
        /// Plane element - six-node triangular - displacement model
        /// </summary>
        [Display(Name = "CCIsoTriangle6")]
        [InpAttribute(Name = "CCIsoTriangle<xxxxxx>")]
        CCIsoTriangle6x,

        /// <summary>
        /// Plane element - four-node quadrilateral - displacement model
        /// </summary>
        [Display(Name = "CCIsoQuad4")]
        [InpAttribute(Name = "CCIsoQuad<xxxx>")]
        CCIsoQuad4x,

        /// <summary>
        /// Plane element - eight-node quadrilateral - displacement model
        /// </summary>
        [Display(Name = "CCIsoQuad8")]
        [InpAttribute(Name = "CCIsoQuad<xxxxxxxx>")]
        CCIsoQuad8x,

        /// <summary>
        /// Volume element - four-node tetrahedral - mixed u-p model
        /// </summary>
        [Display(Name = "CCQ104")]
        [InpAttribute(Name = "CCQ10<xxxx>")]
        CCQ104x,

        /// <summary>
        /// Volume element - four-node tetrahedral - mixed u-p model
        /// </summary>
        [Display(Name = "CCQ10Sbeta4")]
        [InpAttribute(Name = "CCQ10Sbeta<xxxx>")]
        CCQ10Sbeta4x,

        /// <summary>
        /// Spring-joint element
        /// </summary>
        [Display(Name = "CCSpring")]
        [InpAttribute(Name = "CCSpring")]
        CCSpring,


        /// <summary>
        /// Line spring element
        /// </summary>
        [Display(Name = "CCLineSpring")]
        [InpAttribute(Name = "CCLineSpring")]
        CCLineSpring,


        /// <summary>
        /// Surface spring element
        /// </summary>
        [Display(Name = "CCPlaneSpring")]
        [InpAttribute(Name = "CCPlaneSpring")]
        CCPlaneSpring,


        /// <summary>
        /// 2 node linear truss element
        /// </summary>
        [Display(Name = "CCIsoTruss2")]
        [InpAttribute(Name = "CCIsoTruss<xx>")]
        CCIsoTruss,


        /// <summary>
        /// Volume element - linear gap (4 node)
        /// </summary>
        [Display(Name = "CCIsoGap4")]
        [InpAttribute(Name = "CCIsoGap<xxxx>")]
        CCIsoGap4x,

        /// <summary>
        /// Volume element - linear gap (6 node)
        /// </summary>
        [Display(Name = "CCIsoGap6")]
        [InpAttribute(Name = "CCIsoGap<xxxxxx>")]
        CCIsoGap6x,

        /// <summary>
        /// Volume element - bilinear gap (8 node)
        /// </summary>
        [Display(Name = "CCIsoGap8")]
        [InpAttribute(Name = "CCIsoGap<xxxxxxxx>")]
        CCIsoGap8x,

        /// <summary>
        /// Volume element - bilinear gap
        /// </summary>
        [Display(Name = "CCIsoGap12")]
        [InpAttribute(Name = "CCIsoGap<xxxxxxxxxxxx>")]
        CCIsoGap12x,


        /// <summary>
        /// Volume element - bilinear gap
        /// </summary>
        [Display(Name = "CCIsoGap16")]
        [InpAttribute(Name = "CCIsoGap<xxxxxxxxxxxxxxxx>")]
        CCIsoGap16x,



        /// <summary>
        /// Resultant circumferential truss element
        /// </summary>
        [Display(Name = "CCCircumferentialTruss")]
        [InpAttribute(Name = "CCCircumferentialTruss")]
        CCCircumferentialTruss,


        /// <summary>
        /// Non-resultant cirumferential truss element
        /// </summary>
        [Display(Name = "CCCircumferentialTruss2")]
        [InpAttribute(Name = "CCCircumferentialTruss2")]
        CCCircumferentialTruss2,


        /// <summary>
        /// Isoparametric longitudinal truss element [3]
        /// </summary>
        [Display(Name = "CCIsoLongitudinalTruss2")]
        [InpAttribute(Name = "CCIsoLongitudinalTruss<xx>")]
        CCIsoLongitudinalTruss2,


        /// <summary>
        /// Non-linear external cable element
        /// </summary>
        [Display(Name = "CCExternalCable")]
        [InpAttribute(Name = "CCExternalCable")]
        CCExternalCable,


        /// <summary>
        /// Bar with bond element
        /// </summary>
        [Display(Name = "CCBarWithBond")]
        [InpAttribute(Name = "CCBarWithBond")]
        CCBarWithBond,


        /// <summary>
        /// Bar with bond element
        /// </summary>
        [Display(Name = "CCBarWithMemoryBond")]
        [InpAttribute(Name = "CCBarWithMemoryBond")]
        CCBarWithMemoryBond,


        /// <summary>
        /// Geometrically nonlinear total Lagrange beam element
        /// </summary>
        [Display(Name = "CCBeamNL")]
        [InpAttribute(Name = "CCBeamNL")]
        CCBeamNL,


        /// <summary>
        /// Geometrically linear beam element
        /// </summary>
        [Display(Name = "CCBeam")]
        [InpAttribute(Name = "CCBeam")]
        CCBeam,




        /// <summary>
        /// Isoparametric Beam bar element (3D)
        /// </summary>
        [Display(Name = "CCIsoBeamBar2")]
        [InpAttribute(Name = "CCIsoBeamBar<xx>")]
        CCIsoBeamBar2x,

        /// <summary>
        /// Isoparametric Beam bar element (3D)
        /// </summary>
        [Display(Name = "CCIsoBeamBar3")]
        [InpAttribute(Name = "CCIsoBeamBar<xxx>")]
        CCIsoBeamBar3x,

        /// <summary>
        /// Isoparametric shell brick element
        /// </summary>
        [Display(Name = "CCIsoShellBrick16")]
        [InpAttribute(Name = "CCIsoShellBrick<xxxxxxxxxxxxxxxx>")]
        CCIsoShellBrick16x,

        /// <summary>
        /// Isoparametric shell wedge element
        /// </summary>
        [Display(Name = "CCIsoShellWedge12")]
        [InpAttribute(Name = "CCIsoShellWedge<xxxxxxxxxxxx>")]
        CCIsoShellWedge12x,

        /// <summary>
        /// Isoparametric shell quadrilateral element
        /// </summary>
        [Display(Name = "CCIsoShellQuad8")]
        [InpAttribute(Name = "CCIsoShellQuad<xxxxxxxx>")]
        CCIsoShellQuad8x,

        /// <summary>
        /// Isoparametric shell triangular element
        /// </summary>
        [Display(Name = "CCIsoShellTriangle6")]
        [InpAttribute(Name = "CCIsoShellTriangle<xxxxxx>")]
        CCIsoShellTriangle6x,

        /// <summary>
        /// Twelve-node isoparametric brick beam element
        /// </summary>
        [Display(Name = "CCIsoBeamBrick12")]
        [InpAttribute(Name = "CCIsoBeamBrick12_3D")]
        CCIsoBeamBrick12_3D,

        /// <summary>
        /// Eight-node isoparametric brick beam element.
        /// </summary>
        [Display(Name = "CCIsoBeamBrick8")]
        [InpAttribute(Name = "CCIsoBeamBrick8_3D")]
        CCIsoBeamBrick8_3D,
    }
}
