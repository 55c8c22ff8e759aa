/*
 * Builds a ModelBuildData from a model build XML document. The root's attributes come first, then
 * the first camera element found at any depth below the root, then every module element at any
 * depth, each with its direct brick children. Once all modules are built, the distinct design and
 * material ids are collected across their bricks. Vectors are read with Separator.AsVector3 and
 * rotations through Quaternion.Euler. A missing build-start attribute falls back to the assembled
 * pose, so a part without one starts where it ends.
 */
namespace model.parsers
{
    using global::model.vo.camera;
    using global::model.vo.legomodel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using UnityEngine;

    /// <summary>
    /// Reads a model's build data ("Models/&lt;id&gt;/Data/&lt;id&gt;Data"):
    /// a "model" root with id and optional repair-order, a "camera" with path and look-path
    /// (points "x,y,z" separated by ';'), and "module" elements holding "brick" elements.
    /// Positions are "x,y,z", rotations Euler angles "x,y,z" in degrees.
    /// </summary>
    public class ModelBuildDataParser
    {
        public static ModelBuildData GetModelData(XDocument document)
        {
            XElement root = document.Root;
            ModelBuildData data = new ModelBuildData();
            data.id = root.AttributeValueOrDefault("id");
            data.repairOrder = CommaSeparator.AsStringList(root.AttributeValueOrDefault("repair-order"));

            // Descendants searches the whole tree and only the first camera is used; with no
            // camera element, data.camera is left as the new ModelBuildData had it.
            XElement camera = root.Descendants("camera").FirstOrDefault();
            if (camera != null)
            {
                // Each attribute string is split into points by AsPoints, so an empty or blank
                // path gives an empty array.
                data.camera = new CameraData() {
                    path = AsPoints(camera.AttributeValueOrDefault("path")),
                    lookPath = AsPoints(camera.AttributeValueOrDefault("look-path"))
                };
            }

            // Descendants returns modules at any depth in document order, so a module nested
            // inside another becomes its own entry in this flat array. GetModule reads only direct
            // brick children, so the nested module's bricks belong to it alone and are not also
            // counted under its parent.
            data.modules = root.Descendants("module").Select(m => GetModule(m)).ToArray();

            // Both lists keep the order in which the bricks first use each id.
            IEnumerable<BrickData> bricks = data.modules.SelectMany(m => m.bricks);
            // Distinct compares the id strings by value; for example, design ids "3001", "3003",
            // "3001" across the bricks give ["3001", "3003"].
            data.brickDesignIds = bricks.Select(b => b.designId).Distinct().ToList();
            data.materialIds = bricks.Select(b => b.materialId).Distinct().ToList();
            return data;
        }

        /// <summary>
        /// The start position defaults to the final one.
        /// </summary>
        private static ModuleData GetModule(XElement element)
        {
            ModuleData module = new ModuleData();
            module.id = element.AttributeValueOrDefault("id");
            module.localPosition = Separator.AsVector3(element.AttributeValueOrDefault("position"));
            module.localRotation = AsRotation(element.AttributeValueOrDefault("rotation"));
            // The fallback is chosen by whether the attribute exists, not by its value, so a
            // build-start-position that is present but empty still goes to AsVector3 instead of
            // copying localPosition.
            module.buildStartLocalPosition = element.Attribute("build-start-position") != null
                ? Separator.AsVector3(element.AttributeValueOrDefault("build-start-position"))
                : module.localPosition;
            module.buildLocked = element.AttributeValueAsBoolean("build-locked");
            module.buildGroupDependencies = element.AttributeValueOrDefault("dependencies").AsStringArray();
            // Elements takes only direct brick children, in document order, and bricks keep that
            // order in the array.
            module.bricks = element.Elements("brick").Select(b => GetBrick(b)).ToArray();
            return module;
        }

        /// <summary>
        /// The loose pose defaults to the assembled one.
        /// </summary>
        private static BrickData GetBrick(XElement element)
        {
            BrickData brick = new BrickData();
            brick.id = element.AttributeValueOrDefault("id");
            brick.designId = element.AttributeValueOrDefault("design-id");
            brick.materialId = element.AttributeValueOrDefault("material-id");
            brick.decoId = element.AttributeValueOrDefault("decoration");
            brick.localPosition = Separator.AsVector3(element.AttributeValueOrDefault("position"));
            brick.localRotation = AsRotation(element.AttributeValueOrDefault("rotation"));
            // Position and rotation fall back independently: a brick with only
            // build-start-position starts at a different place but with its assembled rotation.
            brick.buildStartLocalPosition = element.Attribute("build-start-position") != null
                ? Separator.AsVector3(element.AttributeValueOrDefault("build-start-position"))
                : brick.localPosition;
            // As with position, the attribute's presence picks the branch, so an empty
            // build-start-rotation is still parsed rather than copying localRotation.
            brick.buildStartLocalRotation = element.Attribute("build-start-rotation") != null
                ? AsRotation(element.AttributeValueOrDefault("build-start-rotation"))
                : brick.localRotation;
            return brick;
        }

        private static Quaternion AsRotation(string eulerAngles)
        {
            // Quaternion.Euler applies the angles about Z, then X, then Y, so the "x,y,z" order in
            // the text is not the order in which the rotations are applied.
            return Quaternion.Euler(Separator.AsVector3(eulerAngles));
        }

        private static Vector3[] AsPoints(string points)
        {
            // Worked example: "1,0,0;2,0,0;" splits into "1,0,0", "2,0,0" and "", the blank piece
            // is dropped, and two points remain; a string holding only spaces gives an empty
            // array.
            return points.Split(';').Where(p => p.Trim() != string.Empty).Select(p => Separator.AsVector3(p)).ToArray();
        }
    }
}
