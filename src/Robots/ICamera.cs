namespace EyeSim.Robots
{
    /// <summary>
    /// The robot's cameras, numbered from 0 in the order they were added. An unknown camera is
    /// ignored and gives an empty image.
    /// </summary>
    public interface ICamera
    {
        // RGB, 3 bytes a pixel, rows top-down (CameraComponent.GetCameraBytes).
        byte[] GetCameraBytes(int index);
        // 1 byte a pixel, rows top-down (CameraComponent.GetCameraGrayBytes).
        byte[] GetCameraGrayBytes(int index);
        void SetCameraResolution(int index, int width, int height);
        // Stops the camera rendering (CameraComponent.Release).
        void ReleaseCamera(int index);
    }
}
