/* IIAUnityCommunication.c: stand-in for the maker's IIAUnityCommunication library, the image path between the
 * program and the 3D viewer (README, "Native stand-ins"); not the maker's code. Everything stays in one process:
 * senders and receivers are bound to a texture id. A frame written to a sender (by SendVideoFrame, or by an
 * IIAImageProvider render whose render interface the sender is) is kept as the sender's "Frame". The render event
 * that OutputTextureImage hands out queues, for each switched-on receiver, the frame of the sender bound to the
 * same texture id, or a blank frame of the receiver's size; GetVideoFrame hands queued frames out in order. There
 * is no engine: a receiver is never busy unless told so, and a sender renders a requested frame at once. */
#include "stub.h"
#include "iia_types.h"

enum { SENDER = 1, RECEIVER = 2 };
#define QUEUE_MAX 8

STUB_API void *iiaunityInitLibrary(void)
{
    return stub_new(0);
}

STUB_API void iiaunityFinishLibrary(void *unityCommLib)
{
    stub_free(unityCommLib);
}

static void *link_texture(int kind, void *texture, int32_t width, int32_t height)
{
    stub_object *link = stub_new(kind);
    stub_setp(link, "Texture", texture);
    stub_seti(link, "Width", width);
    stub_seti(link, "Height", height);
    stub_list_add(NULL, kind == SENDER ? "Senders" : "Receivers", link);
    return link;
}

static void unlink_texture(const char *list, void *link)
{
    stub_list_drop(NULL, list, link);
    stub_free(link);
}

STUB_API void *iiaunityCreateTextureSender(void *unityCommLib, void *texureID)
{
    return link_texture(SENDER, texureID, 0, 0);
}

STUB_API void iiaunityDeleteTextureSender(void *unityCommLib, void *textureSender)
{
    unlink_texture("Senders", textureSender);
}

STUB_API void iiaunitySendVideoFrame(void *textureSender, void *videoFrame)
{
    stub_frame *frame = stub_frame_of(videoFrame);
    if (frame == NULL) return;
    stub_set(textureSender, "Frame", frame, sizeof *frame + frame->size);
    stub_seti(textureSender, "FrameCount", stub_geti(textureSender, "FrameCount") + 1);
}

STUB_API void iiaunitySetTextureSenderStatus(void *textureSender, BOOL32 isActive)
{
    stub_seti(textureSender, "Active", isActive);
}

STUB_API uint8_t iiaunityGetTextureSenderStatus(void *textureSender)
{
    return stub_geti(textureSender, "Active") != 0;
}

/* 0: idle. A requested frame is rendered at once, so the sender is idle again when the call returns. */
STUB_API int32_t iiaunityGetTextureSenderRenderStatus(void *textureSender)
{
    return 0;
}

STUB_API void iiaunityTextureSenderRenderFrame(void *textureSender)
{
    stub_seti(textureSender, "FrameCount", stub_geti(textureSender, "FrameCount") + 1);
}

/* The engine's upload of pending sender frames into their textures: without an engine they stay as they are. */
static void update_texture_image(int eventID)
{
}

STUB_API void *iiaunityUpdateTextureImage(void)
{
    return (void *)update_texture_image;
}

STUB_API void *iiaunityCreateTextureReceiver(void *unityCommLib, void *texureIn, int32_t textureWidth, int32_t textureHeight)
{
    return link_texture(RECEIVER, texureIn, textureWidth, textureHeight);
}

static void clear_queue(void *receiver)
{
    while (stub_list_count(receiver, "Queue") > 0) {
        stub_frame_free(stub_list_at(receiver, "Queue", 0));
        stub_list_remove(receiver, "Queue", 0);
    }
}

STUB_API void iiaunityDeleteTextureReceiver(void *unityCommLib, void *textureReceiver)
{
    clear_queue(textureReceiver);
    unlink_texture("Receivers", textureReceiver);
}

/* The frame written for the receiver's texture id, or a blank frame of the receiver's size. */
static stub_frame *frame_for(void *receiver)
{
    void *texture = stub_getp(receiver, "Texture");
    for (uint32_t i = 0; i < stub_list_count(NULL, "Senders"); i++) {
        void *sender = stub_list_at(NULL, "Senders", i);
        size_t size = stub_get(sender, "Frame", NULL, 0);
        if (stub_getp(sender, "Texture") != texture || size < sizeof(stub_frame)) continue;
        stub_frame *copy = (stub_frame *)malloc(size);
        stub_get(sender, "Frame", copy, size);
        return copy;
    }
    return stub_frame_new((uint32_t)stub_geti(receiver, "Width"), (uint32_t)stub_geti(receiver, "Height"));
}

static void output_texture_image(int eventID)
{
    for (uint32_t i = 0; i < stub_list_count(NULL, "Receivers"); i++) {
        void *receiver = stub_list_at(NULL, "Receivers", i);
        if (!stub_geti(receiver, "Active")) continue;
        if (stub_list_count(receiver, "Queue") >= QUEUE_MAX) {
            stub_frame_free(stub_list_at(receiver, "Queue", 0));
            stub_list_remove(receiver, "Queue", 0);
        }
        stub_list_add(receiver, "Queue", frame_for(receiver));
    }
}

STUB_API void *iiaunityOutputTextureImage(void)
{
    return (void *)output_texture_image;
}

STUB_API void *iiaunityGetVideoFrame(void *textureReceiver)
{
    void *frame = stub_list_at(textureReceiver, "Queue", 0);
    if (frame != NULL) stub_list_remove(textureReceiver, "Queue", 0);
    return frame;
}

STUB_API void iiaunityRemoveLockAndRelease(void *textureReceiver, void *iVideoFrame)
{
    stub_frame_free(iVideoFrame);
}

STUB_API uint8_t iiaunityClearReceiverCache(void *textureReceiver)
{
    clear_queue(textureReceiver);
    return 1;
}

STUB_API void iiaunitySetTextureReceiverStatus(void *textureReceiver, BOOL32 isActive)
{
    stub_seti(textureReceiver, "Active", isActive);
}

STUB_API uint8_t iiaunityGetTextureReceiverStatus(void *textureReceiver)
{
    return stub_geti(textureReceiver, "Active") != 0;
}

STUB_API uint8_t iiaunityGetTextureReceiverBusyingStatus(void *textureReceiver)
{
    return stub_geti(textureReceiver, "Busy") != 0;
}

STUB_API uint8_t iiaunityGetUnityMesh(void *meshSender, IIAMesh *iIAMesh)
{
    return 0;
}
