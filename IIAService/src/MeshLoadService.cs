/*
 * Bridges a native mesh library and a managed MLInfo model in both directions. The constructor
 * initializes the library once and keeps its handle, which is passed as the first argument to
 * every native call; Dispose releases the current mesh loader and then finishes the library.
 * LoadFile replaces the mesh loader and has the library read a mesh and texture into a new native
 * model-info tree. It then walks that tree by count and index (meshes, then materials, then
 * textures) and copies each item into managed lists. SaveFile builds a fresh native tree from an
 * MLInfo in the same order and saves it through the mesh loader handle held from the last
 * LoadFile.
 */
using System;
using System.Linq;

namespace LorviZa.Service
{
	/// <summary>
	/// メッシュローディングサービス
	/// </summary>
	public class MeshLoadService
	{
		/// <summary>
		/// Wrapper whose methods take raw handles; it is created in the constructor and set to null
		/// in Dispose, so no method may be called on this service after Dispose.
		/// </summary>
		private IIAMeshLoaderNative _meshLoaderNative;	// IIAMeshLoaderNative
		/// <summary>
		/// Obtained once in the constructor and handed to every native call as its first argument;
		/// FinishLibrary in Dispose is the last call that uses it.
		/// </summary>
		private IntPtr _meshLoaderLibHandle = IntPtr.Zero;	// ライブラリハンドル
		/// <summary>
		/// Created only in LoadFile, which first releases the previous one; SaveFile reuses it, so
		/// before any LoadFile it is still IntPtr.Zero when SaveFile initializes and saves with it.
		/// </summary>
		private IntPtr _meshLoaderHandle = IntPtr.Zero;	// メッシュローダハンドル
		/// <summary>
		/// Overwritten by each LoadFile and SaveFile with a newly created model-info handle, so it
		/// always refers to the tree of the most recent call.
		/// </summary>
		private IntPtr _mlinfoHandle = IntPtr.Zero;	// モデルローダハンドル

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MeshLoadService()
		{
			// IIAMeshLdaerNativeを生成
			_meshLoaderNative = new IIAMeshLoaderNative();
			// ライブラリを初期化
			_meshLoaderLibHandle = _meshLoaderNative.InitLibrary();
		}
		
		/// <summary>
		/// デストラクタ
		/// </summary>
		public void Dispose()
		{			
			// メッシュローダを解放
			_meshLoaderNative.ReleaseMeshLoader(_meshLoaderLibHandle, _meshLoaderHandle);
			// ライブラリをリリース
			_meshLoaderHandle = IntPtr.Zero;
			// The loader handle is released and zeroed before the library is finished, so the
			// loader is torn down while the library it came from is still initialized.
			_meshLoaderNative.FinishLibrary(_meshLoaderLibHandle);
			// IIAMeshLoaderNativeを解放
			_meshLoaderNative = null;
		}
		
		/// <summary>
		/// メッシュとテクスチャをロードする
		/// </summary>
		/// <param name="meshPath">メッシュファイルパス</param>
		/// <param name="texturePath">テクスチャパス</param>
		/// <returns>MLInfo</returns>
		public MLInfo LoadFile(string meshPath, string texturePath)
		{
			// MLInfo
			MLInfo mlinfo = new MLInfo();
			// 前回のメッシュローダを解放
			_meshLoaderNative.ReleaseMeshLoader(_meshLoaderLibHandle, _meshLoaderHandle);
			// メッシュローダ生成
			_meshLoaderHandle = _meshLoaderNative.CreateMeshLoader(_meshLoaderLibHandle);
			// モデルローダ生成
			_mlinfoHandle = _meshLoaderNative.CreateMLInfo(_meshLoaderLibHandle);
			// 初期化
			_meshLoaderNative.Initialize(_meshLoaderLibHandle, _meshLoaderHandle);
			// メッシュとテクスチャをロードする
			_meshLoaderNative.LoadFile(_meshLoaderLibHandle, _meshLoaderHandle, meshPath, texturePath, _mlinfoHandle);
			// モデル名を取得する
			_meshLoaderNative.GetMeshName(_meshLoaderLibHandle, _mlinfoHandle, out string name);
			// The model name comes back through an out string from the native side and is stored
			// in the managed result.
			mlinfo.name = name.ToString();
			// 複数マテリアル対応
			// Meshコレクション取得
			{
				// A count of zero skips the loop and leaves mlinfo.mesh empty; each mesh is then
				// fetched by its position from 0 to meshcount - 1.
				int meshcount = _meshLoaderNative.GetMeshInfoCount(_meshLoaderLibHandle, _mlinfoHandle);	// Meshコレクション数取得
				for(int meshLoop = 0; meshLoop < meshcount; meshLoop++)
				{
					IntPtr mesh = _meshLoaderNative.GetMeshInfo(_meshLoaderLibHandle, _mlinfoHandle, meshLoop);	// Mesh取得
					MLMeshinfo meshinfo = new MLMeshinfo();	// MLMeshinfo生成
					// Fixed eight-slot buffer that the native call fills with per-channel UV
					// component counts; uvcount is filled as well but the copy below does not use
					// it.
					uint[] uvcomponents = new uint[8];
					int uvcount = 0;
					_meshLoaderNative.GetMLMeshInfo(_meshLoaderLibHandle, mesh, ref meshinfo, uvcomponents, ref uvcount);	// meshinfo取得
					MLMesh info_mesh = new MLMesh();	// MLMesh生成
					info_mesh.name = meshinfo.name;
					info_mesh.materialIndex = meshinfo.MaterialIndex;
					info_mesh.primitiveTypes = meshinfo.PrimitiveTypes;
					// UV
					for(int uvLoop = 0; uvLoop < 8; uvLoop++)
					{
						// All eight slots are copied whatever uvcount says, so every loaded mesh
						// has exactly eight numUVComponents entries, which SaveFile indexes 0 to
						// 7.
						uint uv = uvcomponents[uvLoop];	// UV取得
						info_mesh.numUVComponents.Add(uv);	// UV追加
					}
					// faces
					{
						// Faces are read per mesh; each face's indices land in an eight-slot
						// buffer, and only the first indicecount of them are kept.
						int facecount = _meshLoaderNative.GetFaceInfoCount(_meshLoaderLibHandle, mesh);	// Faceコレクション数取得
						for(int faceLoop = 0; faceLoop < facecount; faceLoop++)
						{
							IntPtr face = _meshLoaderNative.GetFaceInfo(_meshLoaderLibHandle, mesh, faceLoop);	// Faceハンドル取得
							MLFace info_face = new MLFace();	// MLFace生成
							uint[] indicearray = new uint[8];
							int indicecount = 0;
							_meshLoaderNative.GetMLFaceInfo(_meshLoaderLibHandle, face, indicearray, ref indicecount);	// Faceデータ取得
							// For a triangle the native side reports indicecount 3, so indices
							// gets indicearray[0..2] and the other five slots are ignored.
							for(int indiceLoop = 0; indiceLoop < indicecount; indiceLoop++)
							{
								uint indice = indicearray[indiceLoop];
								info_face.indices.Add(indice);	// Face追加
							}
							// The face is added even if it has no indices (indicecount 0), so the
							// face count matches the native count.
							info_mesh.faces.Add(info_face);
						}
					}
					// vertices
					{
						// Each vertex is its own native handle that is read into an MLVec3DInfo
						// struct and copied field by field into a new managed MLVec3D.
						int verticescount = _meshLoaderNative.GetVerticesInfoCount(_meshLoaderLibHandle, mesh);	// Vertex数取得
						for(int vertexLoop = 0; vertexLoop < verticescount; vertexLoop++)
						{
							IntPtr vertex = _meshLoaderNative.GetVerticesInfo(_meshLoaderLibHandle, mesh, vertexLoop);	// 3Dハンドル取得
							MLVec3D info_vertex = new MLVec3D();	// MLVec3D生成
							MLVec3DInfo info = new MLVec3DInfo();
							_meshLoaderNative.GetMLVec3DInfo(_meshLoaderLibHandle, vertex, ref info);	// 3Dデータ取得
							info_vertex.x = info.x;
							info_vertex.y = info.y;
							info_vertex.z = info.z;
							info_mesh.vertices.Add(info_vertex);
						}
					}
					// textureUVCoords
					{
						// Texture UV coordinates use the same three-component struct as vertices,
						// so z is carried along with x and y.
						int UVcount = _meshLoaderNative.GettextureUVCoordsInfoCount(_meshLoaderLibHandle, mesh);	// TextureUVCoords数取得
						for(int UVLoop = 0; UVLoop < UVcount; UVLoop++)
						{
							IntPtr UVCoords = _meshLoaderNative.GettextureUVCoordsInfo(_meshLoaderLibHandle, mesh, UVLoop);	// 3Dハンドル取得
							MLVec3D info_uvcoords = new MLVec3D();	// MLVec3D生成
							MLVec3DInfo info = new MLVec3DInfo();
							_meshLoaderNative.GetMLVec3DInfo(_meshLoaderLibHandle, UVCoords, ref info);	// 3Dデータ取得
							info_uvcoords.x = info.x;
							info_uvcoords.y = info.y;
							info_uvcoords.z = info.z;
							info_mesh.textureUVCoords.Add(info_uvcoords);
						}
					}
					// texturenormals
					{
						// Normals follow the same handle-to-struct-to-MLVec3D path as vertices.
						int normalcount = _meshLoaderNative.GetNormalsInfoCount(_meshLoaderLibHandle, mesh);	// Normal数取得
						for(int normalLoop = 0; normalLoop < normalcount; normalLoop++)
						{
							IntPtr normal = _meshLoaderNative.GetNormalsInfo(_meshLoaderLibHandle, mesh, normalLoop);	// 3Dハンドル取得
							MLVec3D info_normal = new MLVec3D();	// MLVec3D生成
							MLVec3DInfo info = new MLVec3DInfo();
							_meshLoaderNative.GetMLVec3DInfo(_meshLoaderLibHandle, normal, ref info);	// 3Dデータ取得
							info_normal.x = info.x;
							info_normal.y = info.y;
							info_normal.z = info.z;
							info_mesh.normals.Add(info_normal);
						}
					}
					// colors
					{
						// Colors use a four-component struct, with r, g, b and a copied
						// individually.
						int colorcount = _meshLoaderNative.GetColorsInfoCount(_meshLoaderLibHandle, mesh);	// Color数取得
						for(int colorLoop = 0; colorLoop < colorcount; colorLoop++)
						{
							IntPtr color = _meshLoaderNative.GetColorsInfo(_meshLoaderLibHandle, mesh, colorLoop);	// 4Dハンドル取得
							MLColor4D info_color = new MLColor4D();	// MLColor4D生成
							MLColor4DInfo info = new MLColor4DInfo();
							_meshLoaderNative.GetMLColor4DInfo(_meshLoaderLibHandle, color, ref info);	// 4Dデータ取得
							info_color.r = info.r;
							info_color.g = info.g;
							info_color.b = info.b;
							info_color.a = info.a;
							info_mesh.colors.Add(info_color);
						}
					}

					// The mesh is appended only after all of its faces, vertices, UVs, normals and
					// colors are filled.
					mlinfo.mesh.Add(info_mesh);
				}
			}
			// マテリアルコレクション取得
			{
				// Materials are read from the model-info handle, not from a mesh, after every mesh
				// has been copied.
				int materialcount = _meshLoaderNative.GetMaterialInfoCount(_meshLoaderLibHandle, _mlinfoHandle);	// マテリアルコレクション数取得
				for(int materialLoop = 0; materialLoop < materialcount; materialLoop++)
				{
					IntPtr material = _meshLoaderNative.GetMaterialInfo(_meshLoaderLibHandle, _mlinfoHandle, materialLoop);	// マテリアルハンドル取得
					MLMaterial info_material = new MLMaterial();	// MLMaterial生成
					MLMaterialInfo materialinfo = new MLMaterialInfo();
					_meshLoaderNative.GetMLMaterialInfo(_meshLoaderLibHandle, material, ref materialinfo);	// マテリアルデータ取得
					info_material.numProperties = materialinfo.NumProperties;
					info_material.numAllocated = materialinfo.NumAllocated;
					// The texture path is copied as the native struct gives it; no file is opened
					// here.
					info_material.texturePath = materialinfo.TexturePath;
					// プロパティ
					{
						int propertycount = _meshLoaderNative.GetMaterialPropertyInfoCount(_meshLoaderLibHandle, material);	// マテリアルプロパティコレクション数取得
						for(int propertyLoop = 0; propertyLoop < propertycount; propertyLoop++)
						{
							IntPtr property = _meshLoaderNative.GetMaterialPropertyInfo(_meshLoaderLibHandle, material, propertyLoop);	// マテリアルプロパティハンドル取得
							MaterialPropertyInfo propertyinfo = new MaterialPropertyInfo();
							MaterialProperty info_property = new MaterialProperty();	// MaterialProperty生成
							// Each property's payload is read into a 1024-byte buffer.
							byte[] databyte = new byte[1024];
							_meshLoaderNative.GetMLMaterialPropertyInfo(_meshLoaderLibHandle, property, ref propertyinfo, databyte);	// マテリアルプロパティデータ取得
							info_property.key = propertyinfo.Key;
							info_property.semantic = propertyinfo.Semantic;
							info_property.index = propertyinfo.Index;
							info_property.mType = propertyinfo.mType;
							info_property.dataLength = propertyinfo.DataLength;
							// The whole 1024-byte buffer becomes the data list, not just
							// dataLength bytes, so after loading data.Count is always 1024 while
							// dataLength keeps the real size.
							info_property.data = databyte.ToList();
							info_material.property.Add(info_property);	// プロパティ追加
						}
					}
					// Color
					{
						int colorcount = _meshLoaderNative.GetMaterialColorInfoCount(_meshLoaderLibHandle, material);	// MaterialColor コレクション数取得
						for(int colorLoop = 0; colorLoop < colorcount; colorLoop++)
						{
							IntPtr colors = _meshLoaderNative.GetMaterialColorInfo(_meshLoaderLibHandle, material, colorLoop);	// MaterialColor ハンドル取得
							// At most three color vectors fit per material color; colorsinfosize
							// tells how many of the three slots the native call filled.
							MLVec3DInfo[] colorsinfo = new MLVec3DInfo[3];
							int colorsinfosize = 0;
							MaterialColor info_color = new MaterialColor();	// MaterialColor 生成
							_meshLoaderNative.GetMLMaterialColorInfo(_meshLoaderLibHandle, colors, colorsinfo, ref colorsinfosize);	// MaterialColor データ取得
							// If colorsinfosize is 2, only colorsinfo[0] and colorsinfo[1] become
							// MLVec3D entries and the third slot is dropped.
							for(int colorsLoop = 0; colorsLoop < colorsinfosize; colorsLoop++)
							{
								MLVec3D info_colors = new MLVec3D();	// MLVec3D 生成
								info_colors.x = colorsinfo[colorsLoop].x;
								info_colors.y = colorsinfo[colorsLoop].y;
								info_colors.z = colorsinfo[colorsLoop].z;
								info_color.color.Add(info_colors);	// Colors 追加
							}
							info_material.colors.Add(info_color);	// マテリアルにMLVec3Dカラー情報追加
						}
					}
					mlinfo.material.Add(info_material);	// マテリアル追加
				}
			}

			// n枚テクスチャロードするようにした場合
			// Textureコレクション取得
			{
				// Textures come last and are read from the model-info handle, one MLTexture per
				// native texture.
				int texturecount = _meshLoaderNative.GetTextureInfoCount(_meshLoaderLibHandle, _mlinfoHandle);	// Textureコレクション数取得
				for(int textureLoop = 0; textureLoop < texturecount; textureLoop++)
				{
					IntPtr texture = _meshLoaderNative.GetTextureInfo(_meshLoaderLibHandle, _mlinfoHandle, textureLoop);	// Textureハンドル取得
					MLTexture info_texture = new MLTexture();	// MLTexture生成
					MLTextureInfo textureinfo = new MLTextureInfo();
					// The texture's raw data comes back in a 128-byte buffer, with datacount
					// giving how many bytes are valid; the loop below indexes this buffer, so
					// datacount must not exceed 128.
					byte[] datainfo = new byte[128];
					int datacount = 0;
					_meshLoaderNative.GetMLTextureInfo(_meshLoaderLibHandle, texture, ref textureinfo, datainfo, ref datacount);	// Textureデータ取得
					info_texture.filename = textureinfo.filename;
					info_texture.format = textureinfo.format;
					info_texture.heigth = textureinfo.height;
					info_texture.width = textureinfo.width;
					// Only the first datacount bytes are kept; with datacount 40, data gets
					// datainfo[0..39].
					for(int dataLoop = 0; dataLoop < datacount; dataLoop++)
					{
						info_texture.data.Add(datainfo[dataLoop]);
					}
					mlinfo.texture.Add(info_texture);	// Texture追加
				}
			}

			// 破棄
			_meshLoaderNative.Finalize(_meshLoaderLibHandle, _meshLoaderHandle);

			// The native Finalize call has already run, and the returned object holds only the
			// managed copies made above.
			return mlinfo;
		}

		/// <summary>
		/// モデルファイルを保存
		/// </summary>
		/// <param name="fileName">モデルファイル名</param>
		/// <param name="extName">モデルファイル拡張子</param>
		/// <param name="info">MlInfo</param>
		public void SaveFile(string fileName, string extName, MLInfo info)
		{
			// 初期化
			_meshLoaderNative.Initialize(_meshLoaderLibHandle, _meshLoaderHandle);
			// モデルローダ生成
			_mlinfoHandle = IntPtr.Zero;
			// A new model-info tree is created for every save and replaces the handle left by the
			// last LoadFile or SaveFile.
			_mlinfoHandle = _meshLoaderNative.CreateMLInfo(_meshLoaderLibHandle);
			// 名前
			_meshLoaderNative.SetMeshName(_meshLoaderLibHandle, _mlinfoHandle, info.name);

			// Each managed mesh becomes a native mesh handle that is filled completely and only
			// then attached to the model-info tree.
			foreach(MLMesh mesh in info.mesh)
			{
				IntPtr libmesh = _meshLoaderNative.CreateMLMesh(_meshLoaderLibHandle);

				// Mesh
				MLMeshinfo meshinfo = new MLMeshinfo();
				meshinfo.name = mesh.name;
				meshinfo.MaterialIndex = mesh.materialIndex;
				meshinfo.PrimitiveTypes = mesh.primitiveTypes;
				// mesh.numUVComponents must hold at least eight entries or the indexing below
				// throws; loaded meshes always have eight, and the list's own count is passed
				// along as the length.
				uint[] meshuvcop = new uint[8];
				for(int uv = 0;uv < 8;uv++)
				{
					meshuvcop[uv] = mesh.numUVComponents[uv];
				}
				_meshLoaderNative.SetMLMeshInfo(_meshLoaderLibHandle, libmesh, meshinfo, meshuvcop, mesh.numUVComponents.Count());

				// faces
				{
					int facescount = mesh.faces.Count();
					for(int faceLoop = 0; faceLoop < facescount; faceLoop++)
					{
						IntPtr libface = _meshLoaderNative.CreateMLFaceInfo(_meshLoaderLibHandle);
						// Each face is written through an array of at least three slots, large
						// enough for all of the face's indices.
						int faceIndexCount = mesh.faces[faceLoop].indices.Count();
						// A four-index face gets a four-slot array; a two-index face gets three
						// slots with the third left at 0, and faceIndexCount 2 is passed so the
						// native side knows how many are real.
						uint[] faceindice = new uint[Math.Max(3, faceIndexCount)];
						for(int facesLoop = 0; facesLoop < mesh.faces[faceLoop].indices.Count(); facesLoop++)
						{
							faceindice[facesLoop] = mesh.faces[faceLoop].indices[facesLoop];
						}
						// ライブラリにset
						_meshLoaderNative.SetMLFaceInfo(_meshLoaderLibHandle, libface, faceindice, faceIndexCount);
						// ライブラリに追加
						_meshLoaderNative.AddFaceInfo(_meshLoaderLibHandle, libmesh, libface);
					}
				}
				// vertices
				{
					// Vertices, UV coordinates, normals and colors each get a fresh handle from
					// the same CreateMLStructInfo call before being set and added to the mesh.
					int vertexcount = mesh.vertices.Count();
					for(int vertexLoop = 0; vertexLoop < vertexcount; vertexLoop++)
					{
						IntPtr libvertex = _meshLoaderNative.CreateMLStructInfo(_meshLoaderLibHandle);
						MLVec3DInfo vertexinfo = new MLVec3DInfo();	// struct
						// モデルからコピー
						vertexinfo.x = mesh.vertices[vertexLoop].x;
						vertexinfo.y = mesh.vertices[vertexLoop].y;
						vertexinfo.z = mesh.vertices[vertexLoop].z;
						// ライブラリにset
						_meshLoaderNative.SetMLVec3DInfo(_meshLoaderLibHandle, libvertex, vertexinfo);
						// ライブラリに追加
						_meshLoaderNative.AddVerticesInfo(_meshLoaderLibHandle, libmesh, libvertex);
					}
				}
				// textureUVCoords
				{
					// UV coordinates are written as three-component vectors, mirroring how
					// LoadFile read them.
					int textureUVcount = mesh.textureUVCoords.Count();
					for(int textureUVLoop = 0; textureUVLoop < textureUVcount; textureUVLoop++)
					{
						IntPtr libtextureUV = _meshLoaderNative.CreateMLStructInfo(_meshLoaderLibHandle);
						MLVec3DInfo textureUVinfo = new MLVec3DInfo();	// struct
						// モデルからコピー
						textureUVinfo.x = mesh.textureUVCoords[textureUVLoop].x;
						textureUVinfo.y = mesh.textureUVCoords[textureUVLoop].y;
						textureUVinfo.z = mesh.textureUVCoords[textureUVLoop].z;
						// ライブラリにset
						_meshLoaderNative.SetMLVec3DInfo(_meshLoaderLibHandle, libtextureUV, textureUVinfo);
						// ライブラリに追加
						_meshLoaderNative.AddtextureUVCoordsInfo(_meshLoaderLibHandle, libmesh, libtextureUV);
					}
				}
				// normals
				{
					// Normals are copied and added in list order, one native struct per normal.
					int normalscount = mesh.normals.Count();
					for(int normalLoop = 0; normalLoop < normalscount; normalLoop++)
					{
						IntPtr libnormal = _meshLoaderNative.CreateMLStructInfo(_meshLoaderLibHandle);
						MLVec3DInfo normalinfo = new MLVec3DInfo();	// struct
						// モデルからコピー
						normalinfo.x = mesh.normals[normalLoop].x;
						normalinfo.y = mesh.normals[normalLoop].y;
						normalinfo.z = mesh.normals[normalLoop].z;
						// ライブラリにset
						_meshLoaderNative.SetMLVec3DInfo(_meshLoaderLibHandle, libnormal, normalinfo);
						// ライブラリに追加
						_meshLoaderNative.AddNormalsInfo(_meshLoaderLibHandle, libmesh, libnormal);
					}
				}
				// Color
				{
					// Colors are written with the four-component setter, not the Vec3D one.
					int colorscount = mesh.colors.Count();
					for(int colorLoop = 0; colorLoop < colorscount; colorLoop++)
					{
						IntPtr libcolor = _meshLoaderNative.CreateMLStructInfo(_meshLoaderLibHandle);
						MLColor4DInfo colorinfo = new MLColor4DInfo();	// struct
						// モデルからコピー
						colorinfo.r = mesh.colors[colorLoop].r;
						colorinfo.g = mesh.colors[colorLoop].g;
						colorinfo.b = mesh.colors[colorLoop].b;
						colorinfo.a = mesh.colors[colorLoop].a;
						// ライブラリにset
						_meshLoaderNative.SetMLColor4DInfo(_meshLoaderLibHandle, libcolor, colorinfo);
						// ライブラリに追加
						_meshLoaderNative.AddColorsInfo(_meshLoaderLibHandle, libmesh, libcolor);
					}
				}

				// ライブラリに追加
				_meshLoaderNative.AddMeshInfo(_meshLoaderLibHandle, _mlinfoHandle, libmesh);
			}

			// Materials are added after all meshes, the same order in which LoadFile reads them.
			foreach(MLMaterial material in info.material)
			{
				// マテリアルハンドル生成
				IntPtr libmatrial = _meshLoaderNative.CreateMLMaterialInfo(_meshLoaderLibHandle);
				
				// The material's header values are set on its handle before its properties and
				// colors are attached.
				MLMaterialInfo materialinfo = new MLMaterialInfo();	// 構造体生成
				materialinfo.NumProperties = material.numProperties;
				materialinfo.NumAllocated = material.numAllocated;
				materialinfo.TexturePath = material.texturePath;

				// ライブラリにセット
				_meshLoaderNative.SetMLMaterialInfo(_meshLoaderLibHandle, libmatrial, materialinfo);
				// マテリアルプロパティ
				{
					int propertycount = material.property.Count();	// MaterialProperty コレクション
					for(int propertyLoop = 0; propertyLoop < propertycount; propertyLoop++)
					{
						// プロパティハンドル生成
						IntPtr libmaterialpropaty = _meshLoaderNative.CreateMaterialProperty(_meshLoaderLibHandle);
						// プロパティ構造体生成
						MaterialPropertyInfo propertyinfo = new MaterialPropertyInfo();
						propertyinfo.Key = material.property[propertyLoop].key;
						propertyinfo.Semantic = material.property[propertyLoop].semantic;
						propertyinfo.Index = material.property[propertyLoop].index;
						propertyinfo.mType = material.property[propertyLoop].mType;
						propertyinfo.DataLength = material.property[propertyLoop].dataLength;
						// The full data list is passed; for a loaded material this is the whole
						// 1024-byte buffer, while DataLength carries the size read from the file.
						byte[] bytedata = material.property[propertyLoop].data.ToArray();	// データ情報
						// ライブラリにセット
						_meshLoaderNative.SetMLMaterialPropertyInfo(_meshLoaderLibHandle, libmaterialpropaty, propertyinfo, bytedata);
						// プロパティ追加
						_meshLoaderNative.AddMaterialPropertyInfo(_meshLoaderLibHandle, libmatrial, libmaterialpropaty);
					}
				}
				// マテリアルカラー
				{
					int materialcolorcount = material.colors.Count();	// MaterialColor コレクション
					for(int materialcolorLoop = 0; materialcolorLoop < materialcolorcount; materialcolorLoop++)
					{
						IntPtr libmaterialcolors = _meshLoaderNative.CreateMaterialColor(_meshLoaderLibHandle);	// MaterialColors ハンドル生成
						// Material colors go through a three-slot array, so a MaterialColor with
						// more than three vectors would overflow it; colorinfosize tells the
						// native side how many slots are used.
						MLVec3DInfo[] colorinfo = new MLVec3DInfo[3];	// MLVec3DInfo構造体
						// A color list of 1 fills only colorinfo[0]; slots 1 and 2 stay at their
						// default zeros.
						int colorinfosize = material.colors[materialcolorLoop].color.Count();	// Color コレクション
						for(int colorLoop = 0; colorLoop < colorinfosize; colorLoop++)
						{
							// 構造体情報格納
							colorinfo[colorLoop].x = material.colors[materialcolorLoop].color[colorLoop].x;
							colorinfo[colorLoop].y = material.colors[materialcolorLoop].color[colorLoop].y;
							colorinfo[colorLoop].z = material.colors[materialcolorLoop].color[colorLoop].z;
						}
						// ライブラリにset
						_meshLoaderNative.SetMLMaterialColorInfo(_meshLoaderLibHandle, libmaterialcolors, colorinfo, colorinfosize);
						// プロパティ追加
						_meshLoaderNative.AddMaterialColorInfo(_meshLoaderLibHandle, libmatrial, libmaterialcolors);
					}
				}
				// マテリアル追加
				_meshLoaderNative.AddMaterialInfo(_meshLoaderLibHandle, _mlinfoHandle, libmatrial);
			}

			// n枚テクスチャセーブするようにした場合
			foreach(MLTexture Texture in info.texture)
			{
				// Each texture gets its own native handle that is filled and then attached to the
				// model-info tree.
				IntPtr libtexture = _meshLoaderNative.CreateMLTexture(_meshLoaderLibHandle);

				MLTextureInfo textureinfo = new MLTextureInfo();	// struct
				// Texture data is copied into a buffer of at least 128 bytes, large enough for
				// the texture's whole data list.
				int datacount = Texture.data.Count();
				// A 50-byte texture gets a 128-byte buffer with bytes 50 to 127 left at zero and
				// datacount 50 passed; a 200-byte texture gets a 200-byte buffer.
				byte[] datainfo = new byte[Math.Max(128, datacount)];
				textureinfo.filename = Texture.filename;
				textureinfo.format = Texture.format;
				textureinfo.height = Texture.heigth;
				textureinfo.width = Texture.width;
				// モデルからコピー
				for(int dataLoop = 0; dataLoop < datacount; dataLoop++)
				{
					// Bytes are copied one by one from the managed list into the buffer that
					// SetMLTextureInfo receives.
					datainfo[dataLoop] = Texture.data[dataLoop];
				}
				// ライブラリにset
				_meshLoaderNative.SetMLTextureInfo(_meshLoaderLibHandle, libtexture, textureinfo, datainfo, datacount);
				// ライブラリに追加
				_meshLoaderNative.AddTextureInfo(_meshLoaderLibHandle, _mlinfoHandle, libtexture);
			}

			// モデルファイルを保存する
			_meshLoaderNative.SaveFile(_meshLoaderLibHandle, _meshLoaderHandle, fileName, extName, _mlinfoHandle);
			// 解放
			_meshLoaderNative.Finalize(_meshLoaderLibHandle, _meshLoaderHandle);
		}
	}
}
