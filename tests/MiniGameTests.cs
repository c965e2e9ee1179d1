using System.Linq;
using Code.ActivityTasks;
using Code.WalkingMiniGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MiniGameTests
    {
        private static ViralPicture[] Pictures => Session.Get<RectTransform>("Feed").gameObject.GetComponentsInChildren<ViralPicture>();

        [Fact]
        public void TheFeedScrollsWithinItsEndsAndCompletesOnTheThirdLikedTarget()
        {
            // With this seed the feed's task comes first, after about 32 s.
            using var session = new Session(inMain: true, seed: 7);
            session.Run("wait 32", "click PhoneButton");
            ViralPicture[] targets = Pictures.Where(picture => picture.IsTarget).ToArray();
            Assert.Equal(3, targets.Length);
            Assert.Equal(targets.Select(target => target.Sprite.name).OrderBy(name => name),
                new[] { 1, 2, 3 }.Select(index => Session.Get<Image>("TargetPreview" + index).sprite.name).OrderBy(name => name));
            Assert.Null(Session.Find("Found1"));

            session.Run("scroll -100");
            Assert.Equal(0f, Session.Get<RectTransform>("Feed").anchoredPosition.y);
            session.Run("scroll 300");
            Assert.Equal(300f, Session.Get<RectTransform>("Feed").anchoredPosition.y);
            session.Run("scroll 1000");
            Assert.Equal(800f, Session.Get<RectTransform>("Feed").anchoredPosition.y);

            ViralPicture other = Pictures.First(picture => !picture.IsTarget);
            session.Run("click " + other.name);
            Assert.True(other.transform.GetChild(0).gameObject.activeSelf);
            Assert.Null(Session.Find("Found1"));
            int preview = new[] { 1, 2, 3 }.First(index => Session.Get<Image>("TargetPreview" + index).sprite == targets[1].Sprite);
            session.Run("click " + targets[1].name);
            Assert.NotNull(Session.Find("Found" + preview));
            session.Run("click " + targets[0].name, "click " + targets[2].name);
            Assert.Null(Session.Find("LentaPanel"));
            Assert.Empty(Session.Get<ActivityTaskService>("ActivityTaskService").ActiveTasks);

            session.Run("click PhoneButton");
            Assert.Null(Session.Find("Found1"));
            Assert.DoesNotContain(targets[1], Pictures);
            Assert.All(Pictures, picture => Assert.False(picture.transform.GetChild(0).gameObject.activeSelf));
        }

        [Fact]
        public void TheCallButtonsBlinkAndShakeUnderThePointerAndDeclineCloses()
        {
            using var session = new Session(inMain: true);
            session.Run("click MotherCallButton", "wait 0.2");
            CanvasGroup accept = Session.Get<CanvasGroup>("AcceptButton");
            Assert.InRange(accept.alpha, 0.35f, 0.9f);

            session.Run("hover AcceptButton", "wait 0.3");
            Assert.Equal(1f, accept.alpha);
            Assert.Equal(1.12f, accept.transform.localScale.x, 3);
            Assert.NotEqual(Quaternion.identity, accept.transform.localRotation);
            session.Run("leave AcceptButton", "wait 0.2");
            Assert.Equal(1f, accept.transform.localScale.x, 3);
            Assert.True(accept.alpha < 1f);

            session.Run("click DeclineButton");
            Assert.Null(Session.Find("MotherCallPanel"));
        }

        [Fact]
        public void AcceptedCallBubblesAppearAndRightKeysRemoveThemUntilDone()
        {
            using var session = new Session(inMain: true);
            session.Run("click MotherCallButton", "click AcceptButton");
            Assert.Null(Session.Find("CallButtons"));
            Assert.NotNull(Session.Find("Bubble1"));
            Assert.Null(Session.Find("Bubble5"));
            session.Run("wait 4");

            Color[] colours = { Color.red, new Color(1f, 0.70f, 0.38f), Color.green };
            for (int index = 1; index <= 5; index++)
            {
                var bubble = Session.Get<Bubble>("Bubble" + index);
                session.Run("click Bubble" + index);
                Assert.Equal(colours[bubble.Type - 1], Session.Get<Image>("Bubble" + index).color);
                session.Run("press " + (bubble.Type % 3 + 1));
                Assert.NotNull(Session.Find("Bubble" + index));
                session.Run(index % 2 == 0 ? "press num" + bubble.Type : "press " + bubble.Type);
                Assert.Null(Session.Find("Bubble" + index));
            }
            Assert.Null(Session.Find("MotherCallPanel"));
        }

        [Fact]
        public void TheSandwichStartsWithBreadAndButterAndResetsOnReopening()
        {
            using var session = new Session(inMain: true);
            session.Run("click FridgeButton", "drag Butter Plate");
            Assert.NotNull(Session.Find("Butter"));
            Assert.Equal(0, Session.Find("Plate").transform.childCount);

            session.Run("drag Bread Plate", "drag Butter Plate");
            Assert.Null(Session.Find("Bread"));
            Assert.Null(Session.Find("Butter"));
            Assert.NotNull(Session.Find("ButterLayer"));
            session.Run("drag Lettuce Plate", "drag Cheese Plate", "drag Ham Plate");
            Assert.Null(Session.Find("SandwichPanel"));

            session.Run("click FridgeButton");
            Assert.Equal(0, Session.Find("Plate").transform.childCount);
            Assert.All(new[] { "Bread", "Butter", "Cheese", "Ham", "Lettuce" }, name => Assert.NotNull(Session.Find(name)));

            // A second finger's rejected drag on the bread neither moves nor ends the first one's.
            var bread = Session.Get<Draggable>("Bread");
            var first = new PointerEventData(EventSystem.current) { pointerDrag = bread.gameObject, position = new Vector2(1f, 2f) };
            var second = new PointerEventData(EventSystem.current) { pointerDrag = bread.gameObject, position = new Vector2(9f, 9f) };
            bread.OnBeginDrag(first);
            bread.OnBeginDrag(second);
            bread.OnDrag(second);
            bread.OnEndDrag(second);
            Assert.Equal(new Vector2(1f, 2f), (Vector2)Session.Get<RectTransform>("BreadGhost").position);
            Session.Get<DropArea>("Plate").OnDrop(first);
            bread.OnEndDrag(first);
            Assert.Equal(1, Session.Find("Plate").transform.childCount);
            Assert.Null(Session.Find("Bread"));
        }

        [Fact]
        public void TheWalkMovesByLanesMeetsPassersInWavesAndEndsWhenTimeIsOut()
        {
            using var session = new Session(inMain: true);
            session.Run("click DoorButton");
            var game = Session.Get<WalkingGame>("WalkingGame");
            Assert.Equal("Прогулка: 45 с", Session.Text("WalkingTimer"));
            Assert.Equal(1, game.CurrentLane);

            session.Run("press up", "press w");
            Assert.Equal(0, game.CurrentLane);
            session.Run("press down", "press s", "press down");
            Assert.Equal(2, game.CurrentLane);
            session.Run("press up", "wait 1.2");
            Assert.Equal(-90f, Session.Get<RectTransform>("Walker").anchoredPosition.y);
            Assert.InRange(game.Passers.Count, 1, 2);
            Assert.All(game.Passers, passer => Assert.True(passer.X > 800f));
            Assert.Equal(game.Passers.Count, game.Passers.Select(passer => passer.Lane).Distinct().Count());

            for (int step = 0; step < 100 && !game.IsTalking; step++) session.Run("wait 0.1");
            Assert.True(game.IsTalking);
            float remaining = game.WalkingRemaining;
            session.Run("wait 2");
            Assert.Equal(remaining, game.WalkingRemaining);
            Assert.Equal(0f, Session.Get<Animator>("Walker").speed);
            Assert.Equal(0f, Session.Get<Animator>("Background").speed);
            session.Run("wait 1.1");
            Assert.False(game.IsTalking);
            Assert.Equal(1f, Session.Get<Animator>("Background").speed);

            session.Run("wait 60");
            Assert.Null(Session.Find("WalkingPanel"));
        }

        [Fact]
        public void HoveringAnApartmentButtonShowsItsBorderUntilThePointerLeaves()
        {
            using var session = new Session(inMain: true);
            foreach (string name in new[] { "LaptopButton", "PhoneButton", "MotherCallButton", "FridgeButton", "DoorButton" })
            {
                Assert.Equal(0.1f, Session.Get<Image>(name).alphaHitTestMinimumThreshold);
                session.Run("hover " + name);
                Assert.True(Session.Get<Image>(name + "Border").enabled);
                Assert.True(Session.Get<Animator>(name + "Border").enabled);
                session.Run("leave " + name);
                Assert.False(Session.Get<Image>(name + "Border").enabled);
                Assert.False(Session.Get<Animator>(name + "Border").enabled);
            }
        }
    }
}
