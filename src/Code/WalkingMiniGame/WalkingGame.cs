/*
 * Runs a timed lane-dodging walk on a UI canvas. The player stays at a fixed X and moves between
 * three lanes while passers spawn on the right in waves and scroll left. Touching a passer starts
 * a timed conversation that freezes walking and the background until it ends and the partner is
 * removed. ResetGame must run before play, and SetInputEnabled starts and stops time. Update feeds
 * frame time to Advance, which splits it into small steps, and GameFinished fires once when the
 * walk time is used up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Code.WalkingMiniGame
{
    public class WalkingGame : MonoBehaviour
    {
        /// <summary>
        /// Lane indices run from 0 at the top to 2 at the bottom; SpawnWave's lane arithmetic
        /// relies on exactly three lanes.
        /// </summary>
        private const int LaneCount = 3;

        public event Action GameFinished;

        [Header("Scene")]
        [SerializeField] private WalkingActor _player;
        [SerializeField] private WalkingActor[] _passerPrefabs;
        [SerializeField] private RectTransform _actorsRoot;
        [SerializeField] private Animator _backgroundAnimator;

        [Header("Duration and movement")]
        [SerializeField, Min(1f)] private float _walkDuration = 45f;
        [SerializeField, Min(1f)] private float _passerSpeed = 260f;
        [SerializeField, Min(1f)] private float _laneChangeSpeed = 1100f;
        /// <summary>
        /// Y of each lane, strictly decreasing from top to bottom, as ResetGame checks.
        /// </summary>
        [SerializeField] private float[] _laneY = { 125f, -90f, -305f };
        [SerializeField] private float _playerX = -510f;
        [SerializeField] private float _spawnX = 960f;
        [SerializeField] private float _despawnX = -1000f;

        [Header("Waves")]
        [SerializeField, Min(0f)] private float _firstWaveDelay = 1f;
        [Tooltip("Increased automatically if needed for a safe passage and conversation clearance.")]
        [SerializeField, Min(0.1f)] private float _minimumWaveInterval = 4.1f;
        [SerializeField, Min(0.1f)] private float _maximumWaveInterval = 5.1f;
        [SerializeField, Range(0f, 1f)] private float _doubleWaveChance = 0.5f;
        [SerializeField, Min(0f)] private float _reactionTime = 0.7f;

        [Header("Collisions and conversations")]
        [SerializeField, Min(0.1f)] private float _conversationDuration = 3f;
        [SerializeField, Min(0f)] private float _conversationGap = 36f;
        [SerializeField, Min(0f)] private float _followingGap = 56f;
        [SerializeField, Min(0f)] private float _collisionPadding = 4f;
        [SerializeField, Min(0f)] private float _verticalCollisionInset = 8f;

        [SerializeField] private TMPro.TMP_Text _timerText;

        /// <summary>
        /// Live passers in spawn order; _depthOrder is a reused scratch list for sorting sibling
        /// order.
        /// </summary>
        private readonly List<WalkingActor> _passers = new();
        private readonly List<WalkingActor> _depthOrder = new();

        /// <summary>
        /// Non-null exactly while a conversation runs; IsTalking is derived from it.
        /// </summary>
        private WalkingActor _conversationPartner;
        private bool _inputEnabled;
        private int _targetLane;
        /// <summary>
        /// Wave spacing is measured in distance scrolled rather than seconds, so it freezes during
        /// conversations along with the passers.
        /// </summary>
        private float _distanceSinceWave;
        private float _nextWaveDistance;

        public IReadOnlyList<WalkingActor> Passers => _passers;
        public int CurrentLane => _targetLane;
        public float WalkingRemaining { get; private set; }
        public float ConversationRemaining { get; private set; }
        public float ElapsedTime { get; private set; }
        public int ConversationCount { get; private set; }
        public bool IsTalking => _conversationPartner != null;
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Smallest spacing between waves that leaves room to finish a conversation, or to react
        /// and cross all lanes. Take the default values with a player width of 100 and a widest
        /// passer of 120. pairGap is 114, conversation distance is 228+36+120+56 = 440, and lane
        /// travel is 430/1100 ≈ 0.39 s. That makes the travel distance 228+260×(0.7+0.39) ≈ 512, so
        /// about 512 is returned.
        /// </summary>
        public float MinimumWaveDistance
        {
            get
            {
                float largestWidth = 0f;
                foreach (WalkingActor passer in _passerPrefabs)
                {
                    largestWidth = Mathf.Max(largestWidth, passer.Width);
                }

                float pairGap = (_player.Width + largestWidth) * 0.5f + _collisionPadding;
                float conversationDistance = 2f * pairGap + _conversationGap + largestWidth + _followingGap;
                float laneTravelTime = Mathf.Abs(_laneY[0] - _laneY[2]) / Mathf.Max(1f, _laneChangeSpeed);
                float passerTravelDistance = 2f * pairGap + _passerSpeed * (_reactionTime + laneTravelTime);
                return Mathf.Max(conversationDistance, passerTravelDistance);
            }
        }

        /// <summary>
        /// Validates the setup, destroys leftover passers, refills the timer and starts the player
        /// running in the middle lane. The first wave comes after _firstWaveDelay seconds of
        /// scrolling, which is 1 × 260 = 260 units by default.
        /// </summary>
        public void ResetGame()
        {
            if (_laneY == null || _laneY.Length != LaneCount || _laneY[0] <= _laneY[1] || _laneY[1] <= _laneY[2])
            {
                throw new InvalidOperationException("Walking requires three lanes ordered from top to bottom.");
            }

            if (_player == null || _passerPrefabs == null || _passerPrefabs.Length == 0)
            {
                throw new InvalidOperationException("Assign the walking player and passer prefabs.");
            }

            foreach (WalkingActor passer in _passerPrefabs)
            {
                if (passer == null)
                {
                    throw new InvalidOperationException("A walking passer prefab is missing.");
                }
            }

            _inputEnabled = false;
            ClearPassers();
            WalkingRemaining = Mathf.Max(1f, _walkDuration);
            ConversationRemaining = 0f;
            ElapsedTime = 0f;
            ConversationCount = 0;
            IsFinished = false;
            _targetLane = 1;
            _player.Place(_targetLane, _playerX, _laneY[_targetLane]);
            _player.SetAnimationRunning(true);
            _backgroundAnimator.speed = 1f;
            _distanceSinceWave = 0f;
            _nextWaveDistance = Mathf.Max(0f, _firstWaveDelay) * _passerSpeed;
            RefreshUI();
        }

        public void SetInputEnabled(bool enabled)
        {
            // Once the game is finished, input stays off until ResetGame clears IsFinished.
            _inputEnabled = enabled && !IsFinished;
        }

        /// <summary>
        /// Returns true only when the target lane changed; -1 moves toward lane 0 at the top. Only
        /// the target is set here, and AdvanceWalking then slides the player there. The move is
        /// refused during a conversation, while input is off, or at an edge lane.
        /// </summary>
        public bool MoveLane(int direction)
        {
            if (!_inputEnabled || IsFinished || IsTalking || direction == 0)
            {
                return false;
            }

            int target = Mathf.Clamp(_targetLane + (direction > 0 ? 1 : -1), 0, LaneCount - 1);
            if (target == _targetLane)
            {
                return false;
            }

            _targetLane = target;
            return true;
        }

        private void Update()
        {
            Advance(Time.deltaTime);
        }

        /// <summary>
        /// Spends the whole frame time in a loop. While talking it drains only
        /// ConversationRemaining. Otherwise it walks in steps of at most 1/60 s, so collisions are
        /// checked often, and a 0.05 s frame becomes three such steps. If a conversation ends
        /// mid-frame, the rest of the frame goes back to walking.
        /// </summary>
        private void Advance(float deltaTime)
        {
            while (_inputEnabled && !IsFinished && deltaTime > 0f)
            {
                if (IsTalking)
                {
                    float talkingStep = Mathf.Min(deltaTime, ConversationRemaining);
                    ConversationRemaining = Mathf.Max(0f, ConversationRemaining - talkingStep);
                    ElapsedTime += talkingStep;
                    deltaTime -= talkingStep;
                    if (ConversationRemaining <= 0f)
                    {
                        EndConversation();
                    }

                    continue;
                }

                const float maximumStep = 1f / 60f;
                float step = Mathf.Min(deltaTime, Mathf.Min(maximumStep, WalkingRemaining));
                // deltaTime is positive here, so a zero step means WalkingRemaining is used up.
                if (step <= 0f)
                {
                    Finish();
                    break;
                }

                ElapsedTime += step;
                deltaTime -= step;
                AdvanceWalking(step);
            }

            RefreshUI();
        }

        private void AdvanceWalking(float deltaTime)
        {
            WalkingRemaining = Mathf.Max(0f, WalkingRemaining - deltaTime);

            float previousY = _player.Y;
            // previousY is kept so the collision check can sweep the player box across the whole
            // lane move of this step.
            float targetY = Mathf.MoveTowards(previousY, _laneY[_targetLane], _laneChangeSpeed * deltaTime);
            float travelDistance = _passerSpeed * deltaTime;
            _player.Place(_targetLane, _playerX, targetY);

            foreach (WalkingActor passer in _passers)
            {
                passer.Place(passer.Lane, passer.X - travelDistance, passer.Y);
            }

            _distanceSinceWave += travelDistance;
            // With no passers left, only the random interval counts; otherwise MinimumWaveDistance
            // is enforced as well.
            float requiredDistance = _passers.Count == 0 ? _nextWaveDistance : Mathf.Max(_nextWaveDistance, MinimumWaveDistance);
            if (_distanceSinceWave >= requiredDistance)
            {
                SpawnWave();
            }

            foreach (WalkingActor passer in _passers)
            {
                // The horizontal test sweeps the passer from its position before this step to its
                // new one, so a step that carries it past the player still counts as a hit. The
                // vertical test sweeps the player between previousY and targetY, with both boxes
                // shrunk by an inset capped at 40% of the smaller height. Only the first hit
                // starts a conversation.
                float desiredGap = (_player.Width + passer.Width) * 0.5f + _collisionPadding;
                bool horizontalHit = passer.X <= _playerX + desiredGap && passer.X + travelDistance >= _playerX - desiredGap;
                float verticalInset = Mathf.Min(_verticalCollisionInset, Mathf.Min(_player.Height, passer.Height) * 0.4f);
                float sweptPlayerBottom = Mathf.Min(previousY, targetY) + verticalInset;
                float sweptPlayerTop = Mathf.Max(previousY, targetY) + _player.Height - verticalInset;
                float passerBottom = passer.Y + verticalInset;
                float passerTop = passer.Y + passer.Height - verticalInset;
                bool verticalHit = sweptPlayerBottom <= passerTop && sweptPlayerTop >= passerBottom;

                if (horizontalHit && verticalHit)
                {
                    StartConversation(passer);
                    break;
                }
            }

            // Iterates backwards because RemovePasser deletes from the list. The conversation
            // partner is skipped here and removed later by EndConversation.
            for (int i = _passers.Count - 1; i >= 0; i--)
            {
                if (_passers[i] != _conversationPartner && _passers[i].X + _passers[i].Width * 0.5f < _despawnX)
                {
                    RemovePasser(_passers[i]);
                }
            }

            RefreshDepth();
            // If time ran out in a step that began a conversation, EndConversation does the
            // finishing instead.
            if (WalkingRemaining <= 0f && !IsTalking)
            {
                Finish();
            }
        }

        /// <summary>
        /// firstLane is always left free. secondLane is one or two lanes after it modulo 3, and the
        /// optional extra passer takes 3 − first − second, the one index left over. For example,
        /// first 0 and second 2 give 1. The next spacing is a random 4.1–5.1 s of scrolling,
        /// 1066–1326 units with defaults, and never below MinimumWaveDistance.
        /// </summary>
        private void SpawnWave()
        {
            int firstLane = UnityEngine.Random.Range(0, LaneCount);
            int secondLane = (firstLane + UnityEngine.Random.Range(1, LaneCount)) % LaneCount;
            SpawnPasser(secondLane);

            if (UnityEngine.Random.value < _doubleWaveChance)
            {
                SpawnPasser(LaneCount - firstLane - secondLane);
            }

            _distanceSinceWave = 0f;
            float minimumInterval = Mathf.Max(0.1f, _minimumWaveInterval);
            float maximumInterval = Mathf.Max(minimumInterval, _maximumWaveInterval);
            _nextWaveDistance = Mathf.Max(MinimumWaveDistance, UnityEngine.Random.Range(minimumInterval, maximumInterval) * _passerSpeed);
        }

        private void SpawnPasser(int lane)
        {
            WalkingActor passer = Instantiate(_passerPrefabs[UnityEngine.Random.Range(0, _passerPrefabs.Length)], _actorsRoot);
            passer.Place(lane, _spawnX, _laneY[lane]);
            passer.SetAnimationRunning(true);
            _passers.Add(passer);
        }

        /// <summary>
        /// Snaps the player into the passer's lane and the passer to a fixed gap ahead of it, then
        /// freezes the player animation and the background. Walking time does not count down until
        /// EndConversation.
        /// </summary>
        private void StartConversation(WalkingActor passer)
        {
            _conversationPartner = passer;
            ConversationRemaining = Mathf.Max(0.1f, _conversationDuration);
            ConversationCount++;
            _targetLane = passer.Lane;
            _player.Place(_targetLane, _playerX, _laneY[_targetLane]);
            passer.Place(passer.Lane, _playerX + (_player.Width + passer.Width) * 0.5f + _conversationGap, _laneY[passer.Lane]);
            _player.SetAnimationRunning(false);
            _backgroundAnimator.speed = 0f;
        }

        /// <summary>
        /// Removes the partner, resumes the animations, and finishes if walking time had already
        /// run out.
        /// </summary>
        private void EndConversation()
        {
            WalkingActor passer = _conversationPartner;
            _conversationPartner = null;
            ConversationRemaining = 0f;
            RemovePasser(passer);
            _player.SetAnimationRunning(true);
            _backgroundAnimator.speed = 1f;
            if (WalkingRemaining <= 0f)
            {
                Finish();
            }
        }

        private void RemovePasser(WalkingActor passer)
        {
            _passers.Remove(passer);
            // Deactivated first so the passer disappears at once, since Destroy takes effect only
            // at the end of the frame.
            passer.gameObject.SetActive(false);
            Destroy(passer.gameObject);
        }

        /// <summary>
        /// The guard makes GameFinished fire at most once per run.
        /// </summary>
        private void Finish()
        {
            if (IsFinished)
            {
                return;
            }

            IsFinished = true;
            _inputEnabled = false;
            GameFinished?.Invoke();
        }

        /// <summary>
        /// Sorts by Y descending, so actors higher on screen get lower sibling indices and are
        /// drawn first, and lower actors overlap them. Indices are written only when they differ.
        /// </summary>
        private void RefreshDepth()
        {
            _depthOrder.Clear();
            _depthOrder.Add(_player);
            _depthOrder.AddRange(_passers);
            _depthOrder.Sort((a, b) => b.Y.CompareTo(a.Y));
            for (int i = 0; i < _depthOrder.Count; i++)
            {
                if (_depthOrder[i].transform.GetSiblingIndex() != i)
                {
                    _depthOrder[i].transform.SetSiblingIndex(i);
                }
            }
        }

        private void RefreshUI()
        {
            // Conversation time is added, so the shown seconds keep falling while walking is
            // frozen; the ceiling turns 0.2 s into 1.
            float remaining = WalkingRemaining + ConversationRemaining;
            _timerText.SetText("Прогулка: {0} с", Mathf.CeilToInt(remaining));
        }

        /// <summary>
        /// Skips entries that Unity already reports as destroyed.
        /// </summary>
        private void ClearPassers()
        {
            _conversationPartner = null;
            foreach (WalkingActor passer in _passers)
            {
                if (passer != null)
                {
                    passer.gameObject.SetActive(false);
                    Destroy(passer.gameObject);
                }
            }

            _passers.Clear();
            _depthOrder.Clear();
        }

        private void OnDestroy()
        {
            ClearPassers();
        }
    }
}
