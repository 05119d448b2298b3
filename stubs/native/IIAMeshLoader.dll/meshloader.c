/* IIAMeshLoader.dll stand-in (README, "Native stand-ins"): not the maker's code. Loads and saves 3D models
 * by handing the work on to Debian's Open Asset Import library (libassimp, C API aiImportFile / aiExportScene)
 * and keeps the model as the loader's object tree: an MLInfo holds meshes, materials and textures; a mesh holds
 * faces, vertices, UV coordinates (channel 0), normals and colours (set 0); a material holds its properties and
 * one colour entry (diffuse, ambient, specular). Structs as IIAService's IIA.Service.Wrapper.cs defines them. */
#include "stub.h"
#include <assimp/cimport.h>
#include <assimp/cexport.h>
#include <assimp/scene.h>
#include <assimp/material.h>
#include <assimp/postprocess.h>

typedef struct { float x, y, z; } MLVec3DInfo;
typedef struct { float r, g, b, a; } MLColor4DInfo;
typedef struct { char name[64]; int32_t MaterialIndex; int32_t PrimitiveTypes; } MLMeshinfo;
typedef struct { char filename[64]; uint32_t height; uint32_t width; char format[64]; } MLTextureInfo;
typedef struct { uint32_t NumProperties; uint32_t NumAllocated; char TexturePath[1024]; } MLMaterialInfo;
typedef struct { char Key[1024]; uint32_t Semantic, Index, DataLength, mType; } MaterialPropertyInfo;

/* The lists a node holds, by what it is: an MLInfo uses MESHES, TEXTURES, MATERIALS; a mesh FACES to COLORS;
 * a material PROPERTIES and MCOLORS. */
enum { MESHES, TEXTURES, MATERIALS, FACES = 0, VERTICES, UVS, NORMALS, COLORS, PROPERTIES = 0, MCOLORS, NLISTS = 5 };

typedef struct ml_node ml_node;
typedef struct { ml_node **items; int count; } ml_list;
struct ml_node {
    unsigned char info[sizeof(MaterialPropertyInfo)]; /* the struct the node carries, or the model name */
    unsigned char *data;                              /* its array (UV component counts, indices, bytes, colours) */
    int size;                                         /* bytes in data */
    ml_list lists[NLISTS];
};

typedef struct { ml_node *model; } ml_loader;         /* the model last loaded or saved, freed by Finalize */
static ml_loader default_loader;

static ml_node *node_new(void) { return (ml_node *)calloc(1, sizeof(ml_node)); }

static void node_free(ml_node *n)
{
    if (n == NULL) return;
    for (int l = 0; l < NLISTS; l++) {
        for (int i = 0; i < n->lists[l].count; i++) node_free(n->lists[l].items[i]);
        free(n->lists[l].items);
    }
    free(n->data);
    free(n);
}

static void node_add(ml_node *parent, int list, ml_node *child)
{
    if (parent == NULL || child == NULL) return;
    ml_list *l = &parent->lists[list];
    l->items = (ml_node **)realloc(l->items, (l->count + 1) * sizeof(ml_node *));
    l->items[l->count++] = child;
}

static int node_count(ml_node *n, int list) { return n ? n->lists[list].count : 0; }
static ml_node *node_at(ml_node *n, int list, int i)
{
    return (n && i >= 0 && i < n->lists[list].count) ? n->lists[list].items[i] : NULL;
}

static void node_set_data(ml_node *n, const void *data, int size)
{
    if (n == NULL) return;
    free(n->data);
    n->data = NULL;
    n->size = (data && size > 0) ? size : 0;
    if (n->size) { n->data = (unsigned char *)malloc(n->size); memcpy(n->data, data, n->size); }
}

/* Copies at most cap elements of elem bytes from the node's array to out; returns how many it holds. */
static int node_get_data(ml_node *n, void *out, int elem, int cap)
{
    int count = n ? n->size / elem : 0;
    if (out && count) memcpy(out, n->data, (size_t)(count < cap ? count : cap) * elem);
    return count;
}

static ml_node *vec_node(float x, float y, float z, float w)
{
    ml_node *n = node_new();
    float v[4] = { x, y, z, w };
    memcpy(n->info, v, sizeof v);
    return n;
}

/* Library and loader */
STUB_API void *iiameshloaderInitLibrary(void) { return stub_new(0); }
STUB_API void iiameshloaderFinishLibrary(void *lib) { stub_free(lib); }
STUB_API void *iiameshloaderCreateMeshLoader(void *lib) { return calloc(1, sizeof(ml_loader)); }
STUB_API void iiameshloader_Initialize(void *lib, void *loader) { }

STUB_API void iiameshloader_Finalize(void *lib, void *loader)
{
    ml_loader *l = loader ? (ml_loader *)loader : &default_loader;
    node_free(l->model);
    l->model = NULL;
}

STUB_API void iiameshloaderReleaseMeshLoader(void *lib, void *loader)
{
    iiameshloader_Finalize(lib, loader);
    if (loader) free(loader);
}

static void load_mesh(ml_node *model, const struct aiMesh *m)
{
    ml_node *mesh = node_new();
    MLMeshinfo info = { { 0 }, (int32_t)m->mMaterialIndex, (int32_t)m->mPrimitiveTypes };
    stub_strcpy(info.name, sizeof info.name, m->mName.data);
    memcpy(mesh->info, &info, sizeof info);
    node_set_data(mesh, m->mNumUVComponents, sizeof m->mNumUVComponents);
    for (unsigned i = 0; i < m->mNumFaces; i++) {
        ml_node *face = node_new();
        node_set_data(face, m->mFaces[i].mIndices, (int)(m->mFaces[i].mNumIndices * sizeof(unsigned int)));
        node_add(mesh, FACES, face);
    }
    for (unsigned i = 0; i < m->mNumVertices; i++) {
        const struct aiVector3D *v = &m->mVertices[i];
        node_add(mesh, VERTICES, vec_node(v->x, v->y, v->z, 0));
        if (m->mTextureCoords[0]) {
            const struct aiVector3D *t = &m->mTextureCoords[0][i];
            node_add(mesh, UVS, vec_node(t->x, t->y, t->z, 0));
        }
        if (m->mNormals) node_add(mesh, NORMALS, vec_node(m->mNormals[i].x, m->mNormals[i].y, m->mNormals[i].z, 0));
        if (m->mColors[0]) {
            const struct aiColor4D *c = &m->mColors[0][i];
            node_add(mesh, COLORS, vec_node(c->r, c->g, c->b, c->a));
        }
    }
    node_add(model, MESHES, mesh);
}

static void load_material(ml_node *model, const struct aiMaterial *m)
{
    ml_node *mat = node_new(), *colors = node_new();
    MLMaterialInfo info = { m->mNumProperties, m->mNumAllocated, { 0 } };
    struct aiString path;
    if (aiGetMaterialTexture(m, aiTextureType_DIFFUSE, 0, &path, NULL, NULL, NULL, NULL, NULL, NULL) == aiReturn_SUCCESS)
        stub_strcpy(info.TexturePath, sizeof info.TexturePath, path.data);
    memcpy(mat->info, &info, sizeof info);
    for (unsigned i = 0; i < m->mNumProperties; i++) {
        const struct aiMaterialProperty *p = m->mProperties[i];
        ml_node *prop = node_new();
        MaterialPropertyInfo pi = { { 0 }, p->mSemantic, p->mIndex, p->mDataLength, (uint32_t)p->mType };
        stub_strcpy(pi.Key, sizeof pi.Key, p->mKey.data);
        memcpy(prop->info, &pi, sizeof pi);
        node_set_data(prop, p->mData, (int)p->mDataLength);
        node_add(mat, PROPERTIES, prop);
    }
    const char *keys[3] = { "$clr.diffuse", "$clr.ambient", "$clr.specular" };
    MLVec3DInfo found[3];
    int n = 0;
    for (int k = 0; k < 3; k++) {
        struct aiColor4D c;
        if (aiGetMaterialColor(m, keys[k], 0, 0, &c) == aiReturn_SUCCESS) found[n++] = (MLVec3DInfo){ c.r, c.g, c.b };
    }
    node_set_data(colors, found, n * (int)sizeof(MLVec3DInfo));
    node_add(mat, MCOLORS, colors);
    node_add(model, MATERIALS, mat);
}

STUB_API void iiameshloader_LoadFile(void *lib, void *loader, const char *meshPath, const char *texturePath, void *mlinfo)
{
    ml_node *model = (ml_node *)mlinfo;
    ml_loader *l = loader ? (ml_loader *)loader : &default_loader;
    if (model == NULL || meshPath == NULL) return;
    l->model = model;
    const struct aiScene *sc = aiImportFile(meshPath, aiProcess_Triangulate);
    if (sc == NULL) return;
    stub_strcpy((char *)model->info, sizeof model->info, sc->mRootNode ? sc->mRootNode->mName.data : "");
    for (unsigned i = 0; i < sc->mNumMeshes; i++) load_mesh(model, sc->mMeshes[i]);
    for (unsigned i = 0; i < sc->mNumMaterials; i++) load_material(model, sc->mMaterials[i]);
    for (unsigned i = 0; i < sc->mNumTextures; i++) {
        const struct aiTexture *t = sc->mTextures[i];
        ml_node *tex = node_new();
        MLTextureInfo ti = { { 0 }, t->mHeight, t->mWidth, { 0 } };
        stub_strcpy(ti.filename, sizeof ti.filename, t->mFilename.data);
        stub_strcpy(ti.format, sizeof ti.format, t->achFormatHint);
        memcpy(tex->info, &ti, sizeof ti);
        /* compressed data (height 0) is width bytes long, else width * height texels */
        node_set_data(tex, t->pcData, (int)(t->mHeight ? t->mWidth * t->mHeight * 4 : t->mWidth));
        node_add(model, TEXTURES, tex);
    }
    aiReleaseImport(sc);
}

static struct aiMesh *save_mesh(ml_node *mesh)
{
    struct aiMesh *m = (struct aiMesh *)calloc(1, sizeof(struct aiMesh));
    MLMeshinfo info;
    memcpy(&info, mesh->info, sizeof info);
    m->mPrimitiveTypes = info.PrimitiveTypes ? (unsigned)info.PrimitiveTypes : aiPrimitiveType_TRIANGLE;
    m->mMaterialIndex = info.MaterialIndex > 0 ? (unsigned)info.MaterialIndex : 0;
    m->mName.length = (uint32_t)strnlen(info.name, sizeof info.name);
    memcpy(m->mName.data, info.name, m->mName.length);
    node_get_data(mesh, m->mNumUVComponents, sizeof(unsigned int), AI_MAX_NUMBER_OF_TEXTURECOORDS);
    m->mNumVertices = (unsigned)node_count(mesh, VERTICES);
    m->mVertices = (struct aiVector3D *)calloc(m->mNumVertices + 1, sizeof(struct aiVector3D));
    for (unsigned i = 0; i < m->mNumVertices; i++) memcpy(&m->mVertices[i], node_at(mesh, VERTICES, i)->info, sizeof(MLVec3DInfo));
    if ((unsigned)node_count(mesh, NORMALS) == m->mNumVertices && m->mNumVertices) {
        m->mNormals = (struct aiVector3D *)calloc(m->mNumVertices, sizeof(struct aiVector3D));
        for (unsigned i = 0; i < m->mNumVertices; i++) memcpy(&m->mNormals[i], node_at(mesh, NORMALS, i)->info, sizeof(MLVec3DInfo));
    }
    if ((unsigned)node_count(mesh, UVS) == m->mNumVertices && m->mNumVertices) {
        m->mTextureCoords[0] = (struct aiVector3D *)calloc(m->mNumVertices, sizeof(struct aiVector3D));
        for (unsigned i = 0; i < m->mNumVertices; i++) memcpy(&m->mTextureCoords[0][i], node_at(mesh, UVS, i)->info, sizeof(MLVec3DInfo));
        if (m->mNumUVComponents[0] == 0) m->mNumUVComponents[0] = 2;
    } else {
        memset(m->mNumUVComponents, 0, sizeof m->mNumUVComponents);
    }
    if ((unsigned)node_count(mesh, COLORS) == m->mNumVertices && m->mNumVertices) {
        m->mColors[0] = (struct aiColor4D *)calloc(m->mNumVertices, sizeof(struct aiColor4D));
        for (unsigned i = 0; i < m->mNumVertices; i++) memcpy(&m->mColors[0][i], node_at(mesh, COLORS, i)->info, sizeof(MLColor4DInfo));
    }
    m->mNumFaces = (unsigned)node_count(mesh, FACES);
    m->mFaces = (struct aiFace *)calloc(m->mNumFaces + 1, sizeof(struct aiFace));
    for (unsigned i = 0; i < m->mNumFaces; i++) {
        ml_node *f = node_at(mesh, FACES, i);
        m->mFaces[i].mNumIndices = (unsigned)(f->size / sizeof(unsigned int));
        m->mFaces[i].mIndices = (unsigned int *)malloc(f->size + 1);
        memcpy(m->mFaces[i].mIndices, f->data, f->size);
    }
    return m;
}

static struct aiMaterial *save_material(ml_node *mat)
{
    struct aiMaterial *m = (struct aiMaterial *)calloc(1, sizeof(struct aiMaterial));
    int n = node_count(mat, PROPERTIES);
    m->mProperties = (struct aiMaterialProperty **)calloc(n + 1, sizeof(void *));
    m->mNumProperties = m->mNumAllocated = (unsigned)n;
    for (int i = 0; i < n; i++) {
        ml_node *prop = node_at(mat, PROPERTIES, i);
        MaterialPropertyInfo pi;
        memcpy(&pi, prop->info, sizeof pi);
        struct aiMaterialProperty *p = (struct aiMaterialProperty *)calloc(1, sizeof(struct aiMaterialProperty));
        p->mKey.length = (uint32_t)strnlen(pi.Key, sizeof p->mKey.data - 1);
        memcpy(p->mKey.data, pi.Key, p->mKey.length);
        p->mSemantic = pi.Semantic;
        p->mIndex = pi.Index;
        p->mType = (enum aiPropertyTypeInfo)pi.mType;
        p->mDataLength = (unsigned)(prop->size < (int)pi.DataLength ? prop->size : (int)pi.DataLength);
        p->mData = (char *)calloc(p->mDataLength + 1, 1);
        memcpy(p->mData, prop->data, p->mDataLength);
        m->mProperties[i] = p;
    }
    return m;
}

static void free_scene(struct aiScene *sc)
{
    for (unsigned i = 0; i < sc->mNumMeshes; i++) {
        struct aiMesh *m = sc->mMeshes[i];
        for (unsigned f = 0; f < m->mNumFaces; f++) free(m->mFaces[f].mIndices);
        free(m->mFaces); free(m->mVertices); free(m->mNormals); free(m->mTextureCoords[0]); free(m->mColors[0]);
        free(m);
    }
    for (unsigned i = 0; i < sc->mNumMaterials; i++) {
        struct aiMaterial *m = sc->mMaterials[i];
        for (unsigned p = 0; p < m->mNumProperties; p++) { free(m->mProperties[p]->mData); free(m->mProperties[p]); }
        free(m->mProperties);
        free(m);
    }
    free(sc->mMeshes); free(sc->mMaterials);
    free(sc->mRootNode->mMeshes); free(sc->mRootNode);
    free(sc);
}

STUB_API void iiameshloader_SaveFile(void *lib, void *loader, const char *fileName, const char *extName, void *mlinfo)
{
    ml_node *model = (ml_node *)mlinfo;
    ml_loader *l = loader ? (ml_loader *)loader : &default_loader;
    if (model == NULL || fileName == NULL || extName == NULL) return;
    l->model = model;
    struct aiScene *sc = (struct aiScene *)calloc(1, sizeof(struct aiScene));
    struct aiNode *root = (struct aiNode *)calloc(1, sizeof(struct aiNode));
    root->mName.length = (uint32_t)strnlen((char *)model->info, sizeof root->mName.data - 1);
    memcpy(root->mName.data, model->info, root->mName.length);
    root->mTransformation.a1 = root->mTransformation.b2 = root->mTransformation.c3 = root->mTransformation.d4 = 1;
    sc->mRootNode = root;
    sc->mNumMeshes = (unsigned)node_count(model, MESHES);
    sc->mMeshes = (struct aiMesh **)calloc(sc->mNumMeshes + 1, sizeof(void *));
    root->mNumMeshes = sc->mNumMeshes;
    root->mMeshes = (unsigned int *)calloc(sc->mNumMeshes + 1, sizeof(unsigned int));
    for (unsigned i = 0; i < sc->mNumMeshes; i++) {
        sc->mMeshes[i] = save_mesh(node_at(model, MESHES, i));
        root->mMeshes[i] = i;
    }
    /* every mesh needs a material to point at: one empty material when the model has none */
    int nmat = node_count(model, MATERIALS);
    sc->mNumMaterials = nmat > 0 ? (unsigned)nmat : 1;
    sc->mMaterials = (struct aiMaterial **)calloc(sc->mNumMaterials, sizeof(void *));
    for (unsigned i = 0; i < sc->mNumMaterials; i++) {
        ml_node *mat = node_at(model, MATERIALS, i);
        sc->mMaterials[i] = mat ? save_material(mat) : (struct aiMaterial *)calloc(1, sizeof(struct aiMaterial));
    }
    for (unsigned i = 0; i < sc->mNumMeshes; i++)
        if (sc->mMeshes[i]->mMaterialIndex >= sc->mNumMaterials) sc->mMeshes[i]->mMaterialIndex = 0;
    aiExportScene(sc, extName, fileName, 0);
    free_scene(sc);
}

/* MLInfo */
STUB_API void *iiameshloaderCreateMLInfo(void *lib) { return node_new(); }
STUB_API void iiameshloaderGetMeshName(void *lib, void *info, char *name)
{
    if (name) stub_strcpy(name, 1024, info ? (char *)((ml_node *)info)->info : "");
}
STUB_API void iiameshloaderSetMeshName(void *lib, void *info, const char *name)
{
    if (info) stub_strcpy((char *)((ml_node *)info)->info, sizeof(((ml_node *)info)->info), name);
}
STUB_API void iiameshloaderAddMeshInfo(void *lib, void *info, void *mesh) { node_add(info, MESHES, mesh); }
STUB_API void iiameshloaderAddTextureInfo(void *lib, void *info, void *tex) { node_add(info, TEXTURES, tex); }
STUB_API void iiameshloaderAddMaterialInfo(void *lib, void *info, void *mat) { node_add(info, MATERIALS, mat); }
STUB_API int32_t iiameshloaderGetMeshInfoCount(void *lib, void *info) { return node_count(info, MESHES); }
STUB_API void *iiameshloaderGetMeshInfo(void *lib, void *info, int32_t i) { return node_at(info, MESHES, i); }
STUB_API int32_t iiameshloaderGetTextureInfoCount(void *lib, void *info) { return node_count(info, TEXTURES); }
STUB_API void *iiameshloaderGetTextureInfo(void *lib, void *info, int32_t i) { return node_at(info, TEXTURES, i); }
STUB_API int32_t iiameshloaderGetMaterialInfoCount(void *lib, void *info) { return node_count(info, MATERIALS); }
STUB_API void *iiameshloaderGetMaterialInfo(void *lib, void *info, int32_t i) { return node_at(info, MATERIALS, i); }

/* Mesh */
STUB_API void *iiameshloaderCreateMLMesh(void *lib) { return node_new(); }
STUB_API void iiameshloaderGetMLMeshInfo(void *lib, void *mesh, MLMeshinfo *info, uint32_t *uvComponents, int32_t *size)
{
    if (mesh == NULL) return;
    if (info) memcpy(info, ((ml_node *)mesh)->info, sizeof *info);
    int n = node_get_data(mesh, uvComponents, sizeof(uint32_t), 8);
    if (size) *size = n;
}
STUB_API void iiameshloaderSetMLMeshInfo(void *lib, void *mesh, MLMeshinfo info, const uint32_t *uvComponents, int32_t size)
{
    if (mesh == NULL) return;
    memcpy(((ml_node *)mesh)->info, &info, sizeof info);
    node_set_data(mesh, uvComponents, (size < 8 ? size : 8) * (int)sizeof(uint32_t));
}
STUB_API void iiameshloaderAddFaceInfo(void *lib, void *mesh, void *face) { node_add(mesh, FACES, face); }
STUB_API int32_t iiameshloaderGetFaceInfoCount(void *lib, void *mesh) { return node_count(mesh, FACES); }
STUB_API void *iiameshloaderGetFaceInfo(void *lib, void *mesh, int32_t i) { return node_at(mesh, FACES, i); }
STUB_API void iiameshloaderAddVerticesInfo(void *lib, void *mesh, void *v) { node_add(mesh, VERTICES, v); }
STUB_API int32_t iiameshloaderGetVerticesInfoCount(void *lib, void *mesh) { return node_count(mesh, VERTICES); }
STUB_API void *iiameshloaderGetVerticesInfo(void *lib, void *mesh, int32_t i) { return node_at(mesh, VERTICES, i); }
STUB_API void iiameshloaderAddtextureUVCoordsInfo(void *lib, void *mesh, void *v) { node_add(mesh, UVS, v); }
STUB_API int32_t iiameshloaderGettextureUVCoordsInfoCount(void *lib, void *mesh) { return node_count(mesh, UVS); }
STUB_API void *iiameshloaderGettextureUVCoordsInfo(void *lib, void *mesh, int32_t i) { return node_at(mesh, UVS, i); }
STUB_API void iiameshloaderAddNormalsInfo(void *lib, void *mesh, void *v) { node_add(mesh, NORMALS, v); }
STUB_API int32_t iiameshloaderGetNormalsInfoCount(void *lib, void *mesh) { return node_count(mesh, NORMALS); }
STUB_API void *iiameshloaderGetNormalsInfo(void *lib, void *mesh, int32_t i) { return node_at(mesh, NORMALS, i); }
STUB_API void iiameshloaderAddColorsInfo(void *lib, void *mesh, void *v) { node_add(mesh, COLORS, v); }
STUB_API int32_t iiameshloaderGetColorsInfoCount(void *lib, void *mesh) { return node_count(mesh, COLORS); }
STUB_API void *iiameshloaderGetColorsInfo(void *lib, void *mesh, int32_t i) { return node_at(mesh, COLORS, i); }

/* Face: its vertex indices */
STUB_API void *iiameshloaderCreateMLFaceInfo(void *lib) { return node_new(); }
STUB_API void iiameshloaderGetMLFaceInfo(void *lib, void *face, uint32_t *indices, int32_t *size)
{
    int n = node_get_data(face, indices, sizeof(uint32_t), 8);
    if (size) *size = n < 8 ? n : 8;
}
STUB_API void iiameshloaderSetMLFaceInfo(void *lib, void *face, const uint32_t *indices, int32_t size)
{
    node_set_data(face, indices, size * (int)sizeof(uint32_t));
}

/* Struct: a vertex, UV coordinate, normal or colour */
STUB_API void *iiameshloaderCreateMLStructInfo(void *lib) { return node_new(); }
STUB_API void iiameshloaderGetMLVec3DInfo(void *lib, void *s, MLVec3DInfo *v) { if (s && v) memcpy(v, ((ml_node *)s)->info, sizeof *v); }
STUB_API void iiameshloaderSetMLVec3DInfo(void *lib, void *s, MLVec3DInfo v) { if (s) memcpy(((ml_node *)s)->info, &v, sizeof v); }
STUB_API void iiameshloaderGetMLColor4DInfo(void *lib, void *s, MLColor4DInfo *c) { if (s && c) memcpy(c, ((ml_node *)s)->info, sizeof *c); }
STUB_API void iiameshloaderSetMLColor4DInfo(void *lib, void *s, MLColor4DInfo c) { if (s) memcpy(((ml_node *)s)->info, &c, sizeof c); }

/* Texture: the caller's buffer holds 128 bytes */
STUB_API void *iiameshloaderCreateMLTexture(void *lib) { return node_new(); }
STUB_API void iiameshloaderGetMLTextureInfo(void *lib, void *tex, MLTextureInfo *info, unsigned char *data, int32_t *size)
{
    if (tex == NULL) return;
    if (info) memcpy(info, ((ml_node *)tex)->info, sizeof *info);
    int n = node_get_data(tex, data, 1, 128);
    if (size) *size = n < 128 ? n : 128;
}
STUB_API void iiameshloaderSetMLTextureInfo(void *lib, void *tex, MLTextureInfo info, const unsigned char *data, int32_t size)
{
    if (tex == NULL) return;
    memcpy(((ml_node *)tex)->info, &info, sizeof info);
    node_set_data(tex, data, size);
}

/* Material, its properties (the caller's buffer holds 1024 bytes) and colours (3 vectors) */
STUB_API void *iiameshloaderCreateMLMaterialInfo(void *lib) { return node_new(); }
STUB_API void iiameshloaderGetMLMaterialInfo(void *lib, void *mat, MLMaterialInfo *info) { if (mat && info) memcpy(info, ((ml_node *)mat)->info, sizeof *info); }
STUB_API void iiameshloaderSetMLMaterialInfo(void *lib, void *mat, MLMaterialInfo info) { if (mat) memcpy(((ml_node *)mat)->info, &info, sizeof info); }
STUB_API void iiameshloaderAddMaterialPropertyInfo(void *lib, void *mat, void *prop) { node_add(mat, PROPERTIES, prop); }
STUB_API int32_t iiameshloaderGetMaterialPropertyInfoCount(void *lib, void *mat) { return node_count(mat, PROPERTIES); }
STUB_API void *iiameshloaderGetMaterialPropertyInfo(void *lib, void *mat, int32_t i) { return node_at(mat, PROPERTIES, i); }
STUB_API void iiameshloaderAddMaterialColorInfo(void *lib, void *mat, void *color) { node_add(mat, MCOLORS, color); }
STUB_API int32_t iiameshloaderGetMaterialColorInfoCount(void *lib, void *mat) { return node_count(mat, MCOLORS); }
STUB_API void *iiameshloaderGetMaterialColorInfo(void *lib, void *mat, int32_t i) { return node_at(mat, MCOLORS, i); }

STUB_API void *iiameshloaderCreateMaterialProperty(void *lib) { return node_new(); }
STUB_API void iiameshloaderGetMLMaterialPropertyInfo(void *lib, void *prop, MaterialPropertyInfo *info, unsigned char *data)
{
    if (prop == NULL) return;
    if (info) memcpy(info, ((ml_node *)prop)->info, sizeof *info);
    node_get_data(prop, data, 1, 1024);
}
STUB_API void iiameshloaderSetMLMaterialPropertyInfo(void *lib, void *prop, MaterialPropertyInfo info, const unsigned char *data)
{
    if (prop == NULL) return;
    memcpy(((ml_node *)prop)->info, &info, sizeof info);
    node_set_data(prop, data, info.DataLength < 1024 ? (int)info.DataLength : 1024);
}

STUB_API void *iiameshloaderCreateMaterialColor(void *lib) { return node_new(); }
STUB_API void iiameshloaderGetMLMaterialColorInfo(void *lib, void *color, MLVec3DInfo *colors, int32_t *size)
{
    int n = node_get_data(color, colors, sizeof(MLVec3DInfo), 3);
    if (size) *size = n < 3 ? n : 3;
}
STUB_API void iiameshloaderSetMLMaterialColorInfo(void *lib, void *color, const MLVec3DInfo *colors, int32_t size)
{
    node_set_data(color, colors, (size < 3 ? size : 3) * (int)sizeof(MLVec3DInfo));
}
