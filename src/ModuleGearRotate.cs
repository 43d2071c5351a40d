/*
 * Spins this gear about its Z axis at a speed read from the art config for a step point. When
 * asked, it first copies the Z angle of an object found by path under the database object, chosen
 * by the types of the point and its related point.
 */
using UnityEngine;
using Miroza.Config;

public class ModuleGearRotate : MonoBehaviour {

    public float m_RotateSpeed = 1;
    private bool m_StartRotate = false;

    private void Update() {
        if (m_StartRotate) {
            // Scaled by 60, so a speed of 1 turns 60 degrees per second, which is one degree per
            // frame at 60 frames per second.
            transform.eulerAngles += new Vector3(0, 0, m_RotateSpeed * 60 * Time.deltaTime);
        }
    }

    public void StartRotate(StepPointConfigItem item, bool shouldCalcAngle = false) {
        StepArtConfigItem artItem = ConfigUtils.GetConfig<GearStepArtConfig>().Get(item.id);

        m_RotateSpeed = artItem.rotateSpeed;
        m_StartRotate = true;

        if (shouldCalcAngle) {
            StepPointConfigItem parent = ConfigUtils.GetConfig<StepPointConfig>()
                                                    .Get(artItem.relatedPoint);
            // 探店和探险不需要校准
            if (item.stepPointType != StepPointType.Explore) {
                // A nonzero related point that is not Explore aligns to that point's gear with a
                // fixed 16-degree offset.
                if (artItem.relatedPoint != 0 && parent.stepPointType != StepPointType.Explore) {
                    GameObject obj = ModuleDataBase.Instance.gameObject;
                    Transform targetTransfom = obj.transform.FindChild("Grid/" + artItem.relatedPoint + "/Gear");
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, targetTransfom.eulerAngles.z + 16);
                }
                else if (parent.stepPointType == StepPointType.Explore) {
                    // 如果有父物体，并且为探店
                    GameObject obj = ModuleDataBase.Instance.gameObject;
                    // For an Explore parent the angle comes from its center building, with no
                    // offset.
                    Transform targetTransfom = obj.transform.FindChild("Grid/" + artItem.relatedPoint + "/CenterBuilding/Zhongxin_01");
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, targetTransfom.eulerAngles.z);
                }
                else {
                    // 成长圈0级，无需计算角度
                }
            }
            else {
                // 探店是真正的中心圈，无需计算角度
            }
        }
    }
}
