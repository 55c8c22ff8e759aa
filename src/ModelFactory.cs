/*
 * Builds Unity object hierarchies for brick models out of a LegoModelVO in one of three ways: from
 * pre-parsed module and brick data (the FULL level of detail), from a single prebuilt prefab (any
 * other level), or by reading LXFML XML text in two passes. Materials and decoration textures are
 * fetched from the same LegoModelVO and assigned to each renderer according to the names of the
 * child objects. Helpers measure renderer bounds, fit box colliders, move pivots to the bottom
 * centre of the content, give objects a tinted shadow look and merge meshes that share a material.
 * A single instance is created on first use and kept across scene loads. Its Awake looks up the
 * two shaders that AddDecorations and MakeShadow use, and a static counter supplies the suffix for
 * model names.
 */
using System;
using System.Text;
using System.Xml;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using model.vo.legomodel;
using UnityEngine.UI;
using UnityEngine;

using view.components.build;
using view.components.island;
using Object = UnityEngine.Object;

public class ModelFactory : MonoBehaviour {

	/// <summary>
	/// Only the Instance getter sets this field, so a ModelFactory added to a scene by any other
	/// route is not stored here.
	/// </summary>
	private static ModelFactory _instance;
	public Shader overloadVertexLitShader;
	public Shader alphadiffuseShader;

    /// <summary>
    /// Only BuildModel(LegoModelVO, ModelBuildData, GameObject) increments this counter. The lod
    /// overload reads it without incrementing, so two prebuilt models made in a row get the same
    /// suffix.
    /// </summary>
    private static int MODEL_COUNTER = 0;

    /// <summary>
    /// Created lazily on first access. AddComponent runs Awake at once, so both shader fields are
    /// filled before the getter returns.
    /// </summary>
    public static ModelFactory Instance {
		get {
			if (_instance == null) {
				GameObject modelFactoryGo = new GameObject();
				modelFactoryGo.name = "_ModelFactory";
				DontDestroyOnLoad(modelFactoryGo);
				_instance = modelFactoryGo.AddComponent<ModelFactory>();
			}
			return _instance;
		}
	}


	// Use this for initialization
	void Awake () {
        // Shader.Find returns null for a shader that is not in the build, and AddDecorations and
        // MakeShadow use these fields without checking them.
        overloadVertexLitShader = Shader.Find("OverloadD/VertexLit");
        alphadiffuseShader = Shader.Find("DEVSHADER/Diffuse");
    }


    /// <summary>
    /// BuildModel only tests for FULL, so HIGH and any other value take the prebuild path.
    /// </summary>
    public enum LOD_LEVEL {
        HIGH=0,
        FULL=4
    }
    
    /// <summary>
    /// Seeds the box with the first MeshRenderer's world bounds and grows it to cover every other
    /// MeshRenderer under go, including go's own.
    /// </summary>
    public Bounds GetAllBounds (GameObject go) {
        MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer> ();
        // Throws when go has no MeshRenderer.
        Bounds bounds = new Bounds (renderers [0].bounds.center, renderers [0].bounds.size);
        for (int i = 1; i < renderers.Length; i++) {
            bounds.Encapsulate (renderers [i].bounds);
        }
        return bounds;
    }

    /// <summary>
    /// Seeds the box at the position of the first object's first renderer with zero size, so that
    /// point is always inside the result. An empty list returns a zero box at the origin, and a
    /// first object with no MeshRenderer throws on renderers[0].
    /// </summary>
    public Bounds GetAllInstanceBounds( List<GameObject> gos ) {
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        bool first = true;
        foreach( GameObject go in gos) {
            MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer> ();
            if(first) {
                bounds = new Bounds (renderers [0].transform.position, Vector3.zero);
                first = false;
            }
            for (int i = 0; i < renderers.Length; i++) {
                bounds.Encapsulate (renderers [i].bounds);
            }
        }
        return bounds;
    }

	/// <summary>
	/// Makes a fresh root named "&lt;id&gt;_&lt;counter&gt;". On the FULL path BuildModel renames
	/// it and advances the counter.
	/// </summary>
	public GameObject BuildModel (LegoModelVO modelRessources, LOD_LEVEL lod) {
		var parent = new GameObject ();
		parent.name = modelRessources.id + "_" + MODEL_COUNTER;

        return BuildModel(modelRessources, lod, parent);
	}

    /// <summary>
    /// Returns the same parent that was passed in, now filled with either the full brick build or
    /// the prebuilt clone.
    /// </summary>
    public GameObject BuildModel(LegoModelVO modelRessources, ModelFactory.LOD_LEVEL lod, GameObject parent) {
        if(lod == LOD_LEVEL.FULL) {
            BuildModel(modelRessources, modelRessources.modelBuildData, parent);
        } else {
            BuildPrebuild(modelRessources, parent);
        }

        return parent;
    }

    /// <summary>
    /// If the prefab is missing, an empty object with a MeshRenderer is stored on modelRessources,
    /// so later calls find it and log no error. The prefab is switched on only for the Instantiate
    /// call, so the clone starts active while the source stays hidden.
    /// </summary>
    public void BuildPrebuild( LegoModelVO modelRessources, GameObject parent ) {
        if(modelRessources.prebuildModel == null) {
            Debug.LogError("Prebuildmodel for '"+modelRessources.id+"' does not exist");
            modelRessources.prebuildModel = new GameObject();
            modelRessources.prebuildModel.AddComponent<MeshRenderer>();
        }
        modelRessources.prebuildModel.SetActive(true);
        GameObject go = Instantiate (modelRessources.prebuildModel, Vector3.zero, Quaternion.identity) as GameObject;
        modelRessources.prebuildModel.SetActive(false);
        // Assigning transform.parent keeps the clone's world position at the origin. Its local
        // rotation is then copied from the prefab.
        go.transform.parent = parent.transform;
        go.transform.localRotation = modelRessources.prebuildModel.transform.localRotation;

        // The effect's position and rotation are set in world space after parenting, which pins it
        // to the world origin whatever the parent's pose.
        if(modelRessources.prebuildEffect != null) {
            GameObject effect = GameObject.Instantiate(modelRessources.prebuildEffect);
            effect.transform.parent = parent.transform;
            effect.transform.position = Vector3.zero;
            effect.transform.rotation = Quaternion.identity;
        }

        // Runs over the whole parent, so the effect's renderers are also matched by name and have
        // their shadows turned off.
        UseSharedMaterials(modelRessources, parent);

        // high must be set before Init is called.
        parent.AddComponent<LegoModel>();
        LODModel lodModel = parent.AddComponent<LODModel> ();
        lodModel.high = go;
        lodModel.Init ();

    }

    /// <summary>
    /// Shadows are turned off for every renderer found. Materials are chosen only for renderers
    /// whose lowercased object name contains "material" or "decoration", and all other renderers
    /// keep their materials.
    /// </summary>
    public void UseSharedMaterials(LegoModelVO modelRessources, GameObject go) {

        var renderers = go.GetComponentsInChildren<Renderer>();
        foreach(var renderer in renderers) {
            var name = renderer.gameObject.name.ToLower();

            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.receiveShadows = false;

            // Material case - a non-decoration case
            if (name.Contains("material")) {
                
                if(renderer.materials.Length == 1) {
                    // color name, if missing (for error case, display hot pink so it's very clear its missing
                    string color_id;
                    // Names look like "Material_<colour> ...". Without an underscore the colour
                    // falls back to "HotPink" so the gap is easy to spot.
                    if(renderer.gameObject.name.Split('_').Length > 1) {
                        // "Material_Red (1)" splits on '_' into "Material" and "Red (1)", and the
                        // part before the first space gives "Red".
                        color_id = (renderer.gameObject.name.Split('_')[1].Split(' '))[0];
                    } else {
                        color_id = "HotPink";
                    }


                    // use shared material here for all material
                    renderer.sharedMaterial = modelRessources.GetMaterial(color_id);
                } else {
                    // Requires an underscore in the object name. This branch has no HotPink
                    // fallback, so a name without one makes index 1 out of range.
                    var main_material_id = (renderer.gameObject.name.Split('_')[1].Split(' '))[0];

                    List<Material> materials = new List<Material>();

                    // Slot 0 gets the main material as returned by GetMaterial. Each later slot
                    // gets its own copy of that material, coloured from the renderer's current
                    // slot, or gray when the shader has no _Color.
                    for(int i=0; i< renderer.materials.Length; i++) {
                        
                        if(i==0) {
                            materials.Add( modelRessources.GetMaterial(main_material_id) );
                        } else {
                            // create new material usng the main material with settings from the existing material (ie color), to use as the sub material
                            var matMatWithTrans = modelRessources.GetMaterial(main_material_id);
                            Material newMat = Material.Instantiate(matMatWithTrans);
                            if(newMat.HasProperty("_Color"))
                                newMat.color = renderer.materials[i].color;
                            else
                                newMat.color = Color.gray;
                            materials.Add( newMat );
                        }

                    }

                    // Replaces every slot at once, so the new array has as many entries as the
                    // renderer had slots before.
                    renderer.materials = materials.ToArray();
                }


            // DecorationBase - decorations case
            } else if (name.Contains("decoration")) {


                // Reads the id with the same "<prefix>_<id> <suffix>" rule, so "Decoration_7 copy"
                // gives "7".
                var dec_id = (renderer.gameObject.name.Split('_')[1].Split(' '))[0];
                
                // Every decoration starts from DecorationBase and gets its texture only when
                // modelRessources knows the id. Otherwise it keeps DecorationBase's own texture.
                renderer.material = modelRessources.GetMaterial("DecorationBase");
                if(modelRessources.HasDecoration(dec_id)) // use the decoration material og the decoration exist
                    renderer.material.mainTexture = modelRessources.GetDecoration(dec_id);
            }





        }

    }

    /// <summary>
    /// Pass one collects group membership and pass two instantiates bricks and files them into
    /// groups. An exception logs an error and returns false, but the bricks made before it are
    /// still grouped and parented below.
    /// </summary>
    public bool LoadLxfml (LegoModelVO modelRessources, GameObject parent) {
		bool success = true;
		
		string lxfml = modelRessources.modelLxfData.rawLxfmlText; 
		// Keeping the text as bytes in a MemoryStream lets the second pass rewind and read it
		// again.
		MemoryStream xmlStream = new MemoryStream(new UTF8Encoding().GetBytes(lxfml));
		List<GameObject> bricks = new List<GameObject> ();
		List<GameObject> parts = new List<GameObject> ();
		Dictionary<string, List<int>> groupIds = new Dictionary<string, List<int>> ();
		Dictionary<string, List<GameObject>> groupBricks = new Dictionary<string, List<GameObject>> ();
		
		try {
			XmlTextReader reader = new XmlTextReader (xmlStream);
			// With no resolver, external DTDs and entities are not fetched.
			reader.XmlResolver = null;
			reader.WhitespaceHandling = WhitespaceHandling.None;
			while (reader.Read ()) {
				switch (reader.NodeType) {
				case XmlNodeType.Element:	
					if (reader.Name.Equals ("GroupSystems")) {
						// Unnamed groups are keyed "0", "1", … and named groups "<name>_<n>", with
						// n counted over named groups only. For example, groups "", "Wall", "",
						// "Roof" give "0", "Wall_0", "1", "Roof_1".
						int noGroupNameCount = 0;
						int groupNameCount = 0;
						var read = reader.ReadSubtree ();
						while (read.Read()) {
							switch (read.NodeType) {
							case XmlNodeType.Element:	
								if (read.Name.Equals ("GroupSystem")) {

									var groupsRead = read.ReadSubtree ();
									while (groupsRead.Read()) {
										List<int> partIds = new List<int> ();

										switch (groupsRead.NodeType) {
										case XmlNodeType.Element:	
											if (groupsRead.Name.Equals ("Group")) {
												// If the attribute is absent the reader stays on the
												// element, whose Value is empty, so the group is
												// treated as unnamed.
												groupsRead.MoveToAttribute ("name");
	
												string groupKey = groupsRead.Value;
												if (groupKey == null || groupKey == string.Empty) {
													groupKey = Convert.ToString (noGroupNameCount++);
												} else {
													groupKey = groupKey + "_" + groupNameCount++;
												}
	
												groupsRead.MoveToAttribute ("partRefs");

												// partRefs is a comma-separated list of ints, and
												// empty entries are skipped, so "3,7," gives [3, 7].
												// A non-numeric entry throws and ends the whole load
												// through the catch.
												string[] partIdList = groupsRead.Value.Split (',');
												foreach (string partIdString in partIdList) {
													if (partIdString != null && partIdString.Length > 0) {
														partIds.Add (Convert.ToInt32 (partIdString));
													}
												}

												// Groups with no part ids are never stored. A
												// repeated key overwrites the earlier list.
												if(partIds.Count>0) {
													groupIds [groupKey] = partIds;

												}
											}
											break;
										default:
											break;
										}
									}
								}
								break;
							default:
								break;
							}		
						}
					} // End Group case
					break;
				default:
					break;
				}
			}

            // Rewinds the same stream for a second pass over the XML with a new reader, as the first
            // has read to the end; the first pass only fills groupIds, so every group is known
            // before any brick is placed and assigned to one.
            xmlStream.Position = 0;
            reader = new XmlTextReader (xmlStream);
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;

            while (reader.Read ()) {
				switch (reader.NodeType) {
				case XmlNodeType.Element:	
					if (reader.Name.Equals ("Brick")) {
						var read = reader.ReadSubtree ();
						while (read.Read()) {
							switch (read.NodeType) {
							case XmlNodeType.Element:
								if (read.Name.Equals ("Part")) {

									string id = string.Empty;
									int materialId = 0;
									string refId = string.Empty;
									string decoId = string.Empty;

									var attribsRead = read.ReadSubtree ();
									while (read.MoveToNextAttribute ()) {
										string value = reader.Value;

										switch (reader.Name) {
											case "designID":
												id = value;
												break;
											case "materials":
												// Only the first entry counts and its sign is
												// dropped, so "-26,0" gives 26. Convert.ToInt16
												// throws above 32767.
												if (value.IndexOf (',') != -1) {
													materialId = Mathf.Abs (Convert.ToInt16 (value.Split (',') [0]));
												} else {
													materialId = Mathf.Abs (Convert.ToInt16 (value));
												}
												break;
											case "decoration":
												decoId = value;
												break;
											case "refID":
												refId = value;
												break;
											default:
												break;
										}
									}

									GameObject part = null;
									// Caches source bricks by object name. The cache only hits
									// when the object GetBrick returned is named exactly as its
									// designID; otherwise GetBrick is called again and the object
									// is added again.
									foreach (GameObject go in parts) {
										if (go.name.Equals (id)) {
											part = go;
											break;
										}
									}

									if (part == null) {
										part = modelRessources.GetBrick (id);
										if (part == null) {
											Debug.LogWarning ("Missing FBX -> " + id);
											// Skips this Part only, and reading continues with the
											// next node of the Brick.
											continue;
										}
                                        parts.Add (part);
									}

									GameObject newObj = Instantiate (part);
									Brick brickHulp = newObj.AddComponent<Brick>();
									brickHulp.id = refId;

									Destroy (newObj.GetComponent<Animation>());

									// Stays all zeros when the Part has no Bone element, which
									// puts the brick at the origin.
									Matrix4x4 trafoMatrix = new Matrix4x4();
									int boneCount = 0;
									while (attribsRead.Read()) {
										switch (attribsRead.NodeType) {
										case XmlNodeType.Element:
											// Bones are matched to children named "Bone_0",
											// "Bone_1", … in order. boneCount only advances on a
											// match, so after a missing child every later Bone
											// looks for the same name.
											if (read.Name.Equals ("Bone")) {
												Transform bone = null;
												foreach (Transform t in newObj.transform) {
													if (t.gameObject.name.Equals ("Bone_" + Convert.ToString (boneCount))) {
														bone = t;
														break;
													}
												}

												attribsRead.MoveToAttribute ("transformation");

												// Parsed with the invariant culture so "0.5" reads
												// the same in every locale. Fewer than 12 values
												// throws.
												string[] matrix = reader.Value.Split (',');
												float[] matrixValues = new float[matrix.Length];
												for (int i = 0; i < matrix.Length; i++) {
													matrixValues [i] = Convert.ToSingle (matrix [i], System.Globalization.CultureInfo.InvariantCulture);
												}

												// fill matrix
												for (int i = 0; i < 4; i++) {
													// Twelve values fill rows 0–3 three at a time with a
													// zero fourth column. The upper 3×3 holds the
													// rotation and row 3 the translation read by
													// GetPosition.
													trafoMatrix.SetRow (i, new Vector4 (matrixValues [i * 3], matrixValues [i * 3 + 1], matrixValues [i * 3 + 2], 0f));
												}

												if (bone != null) {
													bone.position = GetPosition (trafoMatrix);
													bone.rotation = GetRotation (trafoMatrix);

													boneCount++;
												}
											}
											break;
										default:
											break;
										}
									}

									// Parts with at most one matched bone take the last
									// transformation on their root. Parts with several bones stay
									// at the origin, because each bone was already placed in world
									// space.
									if (boneCount <= 1) {
										newObj.transform.position = GetPosition (trafoMatrix);
										newObj.transform.rotation = GetRotation (trafoMatrix);
									} else {
										newObj.transform.position = Vector3.zero;
										newObj.transform.rotation = Quaternion.identity;
									}

                                    newObj.transform.localScale = Vector3.one;

                                // refID must parse as an int whenever any group exists. A brick
                                // listed in several groups is added to each list and ends up under
                                // the last group reparented.
                                foreach (KeyValuePair<string, List<int>> entry in groupIds) {
										if (entry.Value.Contains (Convert.ToInt32 (refId))) {
											if (!groupBricks.ContainsKey (entry.Key)) {
												groupBricks [entry.Key] = new List<GameObject> ();
											}
											groupBricks [entry.Key].Add (newObj);
										}
									}

									// CreateMaterial disables child renderers whose names start
									// with "Decoration", and AddDecorations turns back on only
									// those for which a texture is found.
									CreateMaterial (modelRessources, newObj, materialId);
                                    AddDecorations(modelRessources, newObj, decoId);

                                    bricks.Add (newObj);
								}
								break;
							default:
								break;
							}
						}
					}
					break;
				default:
					break;
				}
			}		

		} catch (Exception e) {
			Debug.LogError (e);
			success = false;
		}

		List<GameObject> groups = new List<GameObject>();

		foreach (KeyValuePair<string, List<GameObject>> group in groupBricks) {
			GameObject obj = new GameObject ("Group_" + group.Key);
			groups.Add (obj);
			BrickGroup bhGroup = obj.AddComponent<BrickGroup>();
			bhGroup.id = group.Key;

			bhGroup.bounds = GetBounds(group.Value.ToArray(), false);
			// The group pivot goes to the bottom centre of its bounds: a center of (0,2,0) with
			// size (4,4,4) gives (0,0,0). Bricks are parented afterwards and keep their world
			// poses.
			obj.transform.localPosition = bhGroup.bounds.center-new Vector3(0,bhGroup.bounds.size.y/2,0);
			obj.transform.localEulerAngles = Vector3.zero;

			foreach (GameObject brick in group.Value) {
				brick.transform.parent = obj.transform;
                if (bricks.Contains (brick)) {
					bricks.Remove (brick);
				}
			}
		}

		// A zero size marks the box as not yet set, so a group with empty bounds is replaced by
		// the next one. Ungrouped bricks do not count toward this box.
		Bounds bounds = new Bounds ();
		foreach (GameObject go in groups) {
            var bhg = go.GetComponent<view.components.build.BrickGroup>();
			if (bounds.size == Vector3.zero) {
				bounds = bhg.bounds;
			} else {
				bounds.Encapsulate(bhg.bounds);
			}
		}

		// The root is moved before any child is attached, so groups and bricks keep their world
		// positions.
		parent.transform.position = bounds.center-new Vector3(0,bounds.size.y/2,0);

		foreach (GameObject go in groups) {
            go.transform.parent = parent.transform;
        }

        if(bricks.Count > 0) {
			// Created at the world origin and attached after the root was moved, so its local
			// position is the negative of the root's position.
			GameObject ungrouped = new GameObject ("Ungrouped");
			ungrouped.transform.localEulerAngles = Vector3.zero;
			foreach(GameObject go in bricks) {
				go.transform.parent = ungrouped.transform;
			}
            ungrouped.transform.parent = parent.transform;
        }

        // parts holds the source objects returned by GetBrick, not instances, so clearing it only
        // drops references.
        parts.Clear ();
		parts = null;

		return success;
	}

    /// <summary>
    /// Moves pivots without moving geometry: children are detached, the pivot is placed at the
    /// bottom centre of the renderer bounds, and the children are reattached. Only BrickGroup
    /// transforms are reattached to modelGo, so any other direct child, such as "Ungrouped", is
    /// left at the scene root.
    /// </summary>
    public void CenterParentsToContent( GameObject modelGo ) {
        Debug.Log("CenterParentsToContent " + modelGo.name);
        var bhgs = modelGo.GetComponentsInChildren<BrickGroup>().Select(g => g.transform).ToList();

        var mB = GetBounds(modelGo);
        modelGo.transform.DetachChildren();
        modelGo.transform.position = new Vector3(mB.center.x, mB.min.y, mB.center.z);

        foreach( var t in bhgs) {
            var b = GetBounds(t.gameObject);

            // Every Brick found below the group, at any depth, becomes a direct child of the group
            // again.
            List<Transform> bhs = t.GetComponentsInChildren<view.components.build.Brick>().Select(g => g.transform).ToList();
            t.DetachChildren();
            t.transform.position = new Vector3(b.center.x, b.min.y, b.center.z);

            foreach( Transform tt in bhs) {
                tt.parent = t;
            }

            t.parent = modelGo.transform;

        }
    }


   public GameObject BuildModel (LegoModelVO modelRessources, GameObject modelGo) {
		return BuildModel( modelRessources, modelRessources.modelBuildData, modelGo);
	}

	/// <summary>
	/// Each ModuleData becomes a BrickGroup child placed by its local pose, and each brick is
	/// instantiated under it with its BrickData pose. Designs that HasBrick does not know are
	/// skipped with a warning. The parts and bricks lists are filled but not returned.
	/// </summary>
	public GameObject BuildModel( LegoModelVO modelRessources, ModelBuildData modeldata, GameObject modelGo) {
		modelGo.name = modeldata.id+"_"+(MODEL_COUNTER++);

		ModuleData[] modules = modeldata.modules;
		List<GameObject> parts = new List<GameObject> ();
		foreach (ModuleData m in modules) {
			var parent = new GameObject ();
			parent.name = m.id;
			parent.transform.parent = modelGo.transform;
			parent.transform.localPosition = m.localPosition;
			parent.transform.localRotation = m.localRotation;
			BrickGroup partGroup = parent.gameObject.AddComponent<BrickGroup> ();
			partGroup.id = m.id;
			BrickData[] data = m.bricks;
			List<GameObject> bricks = new List<GameObject> ();
			foreach (BrickData bd in data) {
				if (!modelRessources.HasBrick (bd.designId)) {
					Debug.LogWarning ("ModelFActory :: Brick not in modelRessources: " + bd.designId);
					continue;
				}

				GameObject p = modelRessources.GetBrick (bd.designId);
				if (p == null) {
					Debug.Log ("No brick: " + bd.designId);
				}

				GameObject obj = GameObject.Instantiate<GameObject> (modelRessources.GetBrick (bd.designId));

                // Parenting comes first so the local scale, position and rotation below are
                // relative to the module.
                obj.transform.parent = parent.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = bd.localPosition;
				obj.transform.localRotation = bd.localRotation;

                CreateMaterial(modelRessources, obj, bd.materialId);
                AddDecorations(modelRessources, obj, bd.decoId);

                Brick brickHelper = obj.AddComponent<Brick>();
				brickHelper.id = bd.id;
				brickHelper.brickdata = bd;

				bricks.Add (obj);
			}
			parts.Add (parent);
		}
		return modelGo;
	}

    private void CreateMaterial(LegoModelVO modelRessources, GameObject obj, int matId) {
        CreateMaterial(modelRessources, obj, matId.ToString());
    }

    /// <summary>
    /// A root with its own Renderer gets the material there, and its children are left untouched.
    /// Otherwise only direct children are handled. mat may be null, which the truthiness check
    /// guards before the shader name is read.
    /// </summary>
    private void CreateMaterial(LegoModelVO modelRessources, GameObject obj, string matId) {
        Material mat = modelRessources.GetMaterial(matId);
        Renderer rend = obj.GetComponent<Renderer >();

        if (mat && mat.shader.name == "LegoCombiTransparentColored") {
            // The render queue is changed on the material GetMaterial returned, not on a copy made
            // here.
            mat.renderQueue = Config.TRANSPARENTMATERIAL_RENDERQUEUE;
        }

        if (rend != null) {
            rend.sharedMaterial = mat;
        } else {
            Transform t = obj.transform;
            foreach (Transform bhmaterial in t) {
                Renderer matRend = bhmaterial.gameObject.GetComponent<Renderer>();
                if (matRend != null) {
                    // StartsWith is case-sensitive while the check below lowercases the name, so a
                    // child named "decoration_1" first gets mat and stays enabled, and then still
                    // gets DecorationBase.
                    if (!bhmaterial.gameObject.name.StartsWith("Decoration")) {
                        matRend.sharedMaterial = mat;
                    } else {
                        matRend.enabled = false;
                    }
                    if (bhmaterial.gameObject.name.ToLower ().Contains ("decoration")) {
                        var dec_id = (matRend.gameObject.name.Split ('_') [1].Split (' ')) [0];

                        matRend.material = modelRessources.GetMaterial("DecorationBase");
                        if (modelRessources.HasDecoration (dec_id)) // use the decoration material og the decoration exist
                            matRend.material.mainTexture = modelRessources.GetDecoration (dec_id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Position i in the comma list feeds the child "Decoration_&lt;i+1&gt;", and "0" means no
    /// decoration. For example, "0,4567" leaves Decoration_1 alone and gives Decoration_2 texture
    /// "4567". An empty id does nothing.
    /// </summary>
    public void AddDecorations(LegoModelVO modelRessources, GameObject decorateObject, string decoId) {
        if (decoId != string.Empty) {
            List<string> decos;

            if (decoId.IndexOf (',') != -1) {
                decos = new List<string> (decoId.Split (','));
            } else {
                decos = new List<string> ();
                decos.Add (decoId);
            }

            for(int i=0; i<decos.Count; i++) {
                foreach (Transform deco in decorateObject.transform) {
                    if (deco.gameObject.name.Equals ("Decoration_" + Convert.ToString (i+1)) && decos[i] != "0") {
                        Texture2D tex = modelRessources.GetDecoration (decos[i]);
                        Renderer rend = deco.gameObject.GetComponent<Renderer> ();

                        // Moves on to the next child, so the renderer stays as CreateMaterial left
                        // it, which is disabled for names starting with "Decoration".
                        if(tex==null) {
                            Debug.LogWarning ("Missing decoration -> " + decos[i]);
                            continue;
                        }
                        if (rend) {

                            tex.wrapMode = TextureWrapMode.Repeat;

                            // The matching "Material_<i+1>" child gets a new material using
                            // overloadVertexLitShader and keeps its previous colour.
                            foreach(Transform m in decorateObject.transform) {
                                if(m.gameObject.name.Equals ("Material_" + Convert.ToString (i+1))) {
                                    Color cold = m.gameObject.GetComponent<Renderer>().material.color;
                                    m.gameObject.GetComponent<Renderer>().material = new Material(overloadVertexLitShader);
                                    m.gameObject.GetComponent<Renderer>().material.color = cold;
                                }
                            }

                            rend.enabled = true;
                            // Transparent/Diffuse is looked up by name on every decorated child.
                            rend.material = new Material(Shader.Find("Transparent/Diffuse"));
                            rend.material.SetTexture("_MainTex", tex);

                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// The single index is column-major, so 3, 7 and 11 read row 3, columns 0–2, which hold the
    /// last three transformation values. X is negated: values "…,1.6,0.96,-2.4" give (-1.6, 0.96,
    /// -2.4).
    /// </summary>
    private Vector3 GetPosition (Matrix4x4 m) {
		return new Vector3 (-m [3], m [7], m [11]);
	}

	/// <summary>
	/// Converts the upper 3×3 rotation to a quaternion. The branch is chosen on the trace or the
	/// largest diagonal entry so the square root has a positive argument. Identity has trace 3, so
	/// s = 0.5/2 = 0.25, w = 1 and x, y, z = 0. x is flipped afterwards to match the X negation in
	/// GetPosition.
	/// </summary>
	private Quaternion GetRotation (Matrix4x4 m) {
		Quaternion q = new Quaternion ();
		float trace = m [0, 0] + m [1, 1] + m [2, 2];
		
		if (trace > 0) {
			float s = 0.5f / Mathf.Sqrt (trace + 1);
			q.w = 0.25f / s;
			q.x = (m [2, 1] - m [1, 2]) * s;
			q.y = (m [0, 2] - m [2, 0]) * s;
			q.z = (m [1, 0] - m [0, 1]) * s;			
		} else if ((m [0, 0] > m [1, 1]) && (m [0, 0] > m [2, 2])) {
			float s = 2 * Mathf.Sqrt (1 + m [0, 0] - m [1, 1] - m [2, 2]);
			q.w = (m [2, 1] - m [1, 2]) / s;
			q.x = 0.25f * s;
			q.y = (m [0, 1] + m [1, 0]) / s;
			q.z = (m [0, 2] + m [2, 0]) / s;		
		} else if (m [1, 1] > m [2, 2]) {
			float s = 2 * Mathf.Sqrt (1 + m [1, 1] - m [0, 0] - m [2, 2]);
			q.w = (m [0, 2] - m [2, 0]) / s;
			q.x = (m [0, 1] + m [1, 0]) / s;
			q.y = 0.25f * s;
			q.z = (m [1, 2] + m [2, 1]) / s;		
		} else {	
			float s = 2 * Mathf.Sqrt (1 + m [2, 2] - m [0, 0] - m [1, 1]);
			q.w = (m [1, 0] - m [0, 1]) / s;
			q.x = (m [0, 2] + m [2, 0]) / s;
			q.y = (m [1, 2] + m [2, 1]) / s;
			q.z = 0.25f * s;
		}
		
		q.x = -q.x;
		
		return q;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the old and new BoxCollider exist side by
	/// side until then. Rotation is zeroed while bounds are measured so the box lines up with the
	/// object's own axes, and it is restored afterwards.
	/// </summary>
	public static BoxCollider AddBoxCollider( GameObject go, bool isTrigger) {
		BoxCollider bc = go.GetComponent<BoxCollider>();
		if(bc != null) {
			Destroy(bc);
		}

		var rot = go.transform.rotation;

		go.transform.rotation = Quaternion.Euler(0,0,0);
		var bounds = GetBounds(go);
		BoxCollider newBc = go.AddComponent<BoxCollider>();
		newBc.center=go.transform.InverseTransformPoint(bounds.center);
		// bounds.size is in world units and is assigned as the collider's local size.
		newBc.size=bounds.size;
		newBc.isTrigger = isTrigger;

		go.transform.rotation = rot;
		return newBc;
	}

	public static Bounds GetBounds(GameObject parent, bool showDebug=false) {
		return GetBounds (new GameObject[]{ parent }, showDebug);
	}

	/// <summary>
	/// Renderers with zero-size bounds are skipped, and the first non-empty one seeds the box. With
	/// none, the result is a zero box at the origin.
	/// </summary>
	public static Bounds GetBounds(GameObject[] list, bool showDebug=false) {
		var bounds = new Bounds();
		List<Renderer> renderers = list.SelectMany(g => g.GetComponentsInChildren<Renderer>()).ToList();
		bool first = true;
        foreach( Renderer r in renderers) {
            Bounds b = r.bounds;

            if (b.size == Vector3.zero)
            {
                continue;
            }
            if( first) {
                first= false;
                bounds = r.bounds;
            }
            bounds.Encapsulate (b);
        }
		return bounds;
	}

    /// <summary>
    /// Reading renderer.material gives each renderer its own material instance, which is switched
    /// to the alpha shader and a pale blue tint with the given alpha.
    /// </summary>
    public void MakeShadow( GameObject go, float alpha) {
        Renderer[] renderers = go.GetComponentsInChildren<Renderer> ();
        for (int i = 0; i < renderers.Length; i++) {
            renderers[i].material.shader = alphadiffuseShader;
            renderers[i].material.color = new Color (0.62f, 0.75f, 1f, alpha);
        }
    }
    
    /// <summary>
    /// Groups MeshFilters by their renderer's shared material and builds one combined child of go
    /// per material, with vertices baked by world matrices. Only sub-mesh 0 of each mesh is taken,
    /// and the source renderers are left as they are.
    /// </summary>
    public static List<GameObject> Combine(GameObject go) {
        Dictionary<Material, List<CombineInstance>> combines = new Dictionary<Material, List<CombineInstance>>();
        
        MeshFilter[] filters = go.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter mf in filters) {
            MeshRenderer mr = mf.GetComponent<MeshRenderer>();
            Material material = mr.sharedMaterial;
	    CombineInstance combine = new CombineInstance();
            combine.mesh = mf.mesh;
            combine.transform = mf.transform.localToWorldMatrix;
            combine.subMeshIndex = 0;
            if (!combines.ContainsKey(material)) {
                combines.Add(material, new List<CombineInstance>());
            }
            combines[material].Add(combine);
        }

        List<GameObject> combinedGos = new List<GameObject>();

        foreach (KeyValuePair<Material, List<CombineInstance>> kvp in combines) {
            // A new GameObject sits at the world origin and keeps that pose when parented, which
            // matches the world-space vertices baked by CombineMeshes.
            GameObject combinedGo = new GameObject();
            combinedGos.Add(combinedGo);
            combinedGo.transform.parent = go.transform;
            combinedGo.name = kvp.Key.name;
            Mesh mesh = new Mesh();
            mesh.CombineMeshes(kvp.Value.ToArray(), true, true);
            mesh.Optimize();
            MeshFilter mf = combinedGo.AddComponent<MeshFilter>();
            mf.sharedMesh = mesh;
            MeshRenderer mr = combinedGo.AddComponent<MeshRenderer>();
            mr.material = kvp.Key;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;
        }
        return combinedGos;
    }
}
